using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One copy of the start program, played as a player does: typed commands in, the screen
/// (standard output) and the player log (standard error) out.</summary>
sealed class Spieler : IDisposable
{
    readonly Process prozess;
    readonly StringBuilder ausgabe = new(), log = new();

    public Spieler(string steamBenutzer = "", string steamOrdner = "", string steamFreunde = "")
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Start.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8,
        };
        start.Environment["STEAM_BENUTZER"] = steamBenutzer;
        start.Environment["STEAM_ORDNER"] = steamOrdner;
        start.Environment["STEAM_FREUNDE"] = steamFreunde;
        prozess = Process.Start(start);
        prozess.OutputDataReceived += (_, e) => { lock (ausgabe) ausgabe.Append(e.Data).Append('\n'); };
        prozess.ErrorDataReceived += (_, e) => { lock (log) log.Append(e.Data).Append('\n'); };
        prozess.BeginOutputReadLine();
        prozess.BeginErrorReadLine();
        Versuchen(this, s => s.WarteAuf("=== Bildschirm: LogInMenue"));
    }

    /// <summary>Runs the steps; if they fail the players' programs end, so that no port stays taken.</summary>
    public static void Versuchen<T>(T spieler, Action<T> schritte) where T : IDisposable
    {
        try { schritte(spieler); }
        catch
        {
            spieler.Dispose();
            throw;
        }
    }

    public string Ausgabe { get { lock (ausgabe) return ausgabe.ToString(); } }
    public string Log { get { lock (log) return log.ToString(); } }

    /// <summary>The last screen printed.</summary>
    public string Bildschirm
    {
        get
        {
            string text = Ausgabe;
            int anfang = text.LastIndexOf("=== Bildschirm:", StringComparison.Ordinal);
            int ende = anfang < 0 ? -1 : text.IndexOf("\n===\n", anfang, StringComparison.Ordinal);
            return ende < 0 ? "" : text.Substring(anfang, ende - anfang);
        }
    }

    public void Tippe(params string[] befehle)
    {
        foreach (string befehl in befehle) prozess.StandardInput.WriteLine(befehl);
        prozess.StandardInput.Flush();
    }

    /// <summary>Waits until the condition holds on the last screen, and returns that screen.</summary>
    public string Warte(Func<string, bool> bedingung, string was, double sekunden = 10)
    {
        var uhr = Stopwatch.StartNew();
        while (uhr.Elapsed.TotalSeconds < sekunden)
        {
            string bild = Bildschirm;
            if (bedingung(bild)) return bild;
            Thread.Sleep(50);
        }
        throw new Xunit.Sdk.XunitException("Nicht erschienen: " + was + "\n" + Bildschirm + "\n--- Ausgabe (Ende) ---\n" + Ende(Ausgabe, 3000) + "\n--- Log (Ende) ---\n" + Ende(Log, 3000));
    }

    /// <summary>Types the commands and "zeige", and returns the screen printed for that "zeige".</summary>
    public string Zeige(params string[] befehle)
    {
        const string Muster = @"^> zeige\n(=== Bildschirm:[\s\S]*?\n)===\n";
        int vorher = Regex.Matches(Ausgabe, Muster, RegexOptions.Multiline).Count;
        Tippe(befehle.Append("zeige").ToArray());
        string bild = "";
        Warte(_ => Regex.Matches(Ausgabe, Muster, RegexOptions.Multiline) is var treffer && treffer.Count > vorher
            && (bild = treffer[vorher].Groups[1].Value) != "", "der Bildschirm zu „zeige“");
        return bild;
    }

    public string WarteAuf(params string[] texte) => Warte(b => texte.All(b.Contains), string.Join(" / ", texte));

    /// <summary>Waits until the output holds the text: a command's message, or a notice that a later
    /// screen may already have replaced (the test may read the output late).</summary>
    public void WarteAufMeldung(string text) => Warte(_ => Ausgabe.Contains(text), text);

    static string Ende(string text, int laenge) => text.Length <= laenge ? text : text.Substring(text.Length - laenge);

    public bool Beendet(double sekunden) => prozess.WaitForExit(TimeSpan.FromSeconds(sekunden));
    public int ExitCode => prozess.ExitCode;

    public void Dispose()
    {
        if (!prozess.HasExited) prozess.Kill(true);
        prozess.WaitForExit();
    }
}
