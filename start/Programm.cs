// The start program plays the engine's part: it builds the scenes in code (Szenen*.cs), loads the
// first scene LogInMenue, runs the frames in real time (60 a second), turns typed commands into the
// player's clicks, keys and mouse, and prints the screen as text (Bildschirm.cs). One copy per player.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;

static class Programm
{
    const float FrameDauer = 1f / 60f;
    const string Befehle = "klicke <Knopf> [#n], tippe <Feld> <Text>, deute <Objekt> [#n], achse <Achse> <Wert>, maus <dx> <dy>, "
        + "taste <Taste> an|aus, zustand <Animator> <Zustand>, annehmen, warte <Sekunden>, zeige [Objekt], ende";

    static readonly ConcurrentQueue<string> eingaben = new();
    static float wartenBis;

    static int Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Szenen.Registrieren();
        new Thread(() =>
        {
            string zeile;
            while ((zeile = Console.ReadLine()) != null) eingaben.Enqueue(zeile);
        }) { IsBackground = true }.Start();

        Laufzeit.SzeneLaden("LogInMenue");
        var uhr = Stopwatch.StartNew();
        double naechsterFrame = 0;
        while (!Laufzeit.Beendet)
        {
            bool befehl = Time.time >= wartenBis && eingaben.TryDequeue(out string zeile) && Ausfuehren(zeile);
            Laufzeit.Schritt(FrameDauer);
            Bildschirm.Zeigen(befehl);
            naechsterFrame += FrameDauer;
            double rest = naechsterFrame - uhr.Elapsed.TotalSeconds;
            if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
            else naechsterFrame = uhr.Elapsed.TotalSeconds;
        }
        return 0;
    }

    static void Melden(string text) => Console.WriteLine("! " + text);

    /// <summary>Runs one typed command; true when the screen is to be printed after this frame.</summary>
    static bool Ausfuehren(string zeile)
    {
        string[] teile = zeile.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (teile.Length == 0) return false;
        Console.WriteLine("> " + zeile.Trim());
        string rest = teile.Length > 1 ? teile[1].Trim() : "";
        switch (teile[0])
        {
            case "klicke":
                if (Finden<UnityEngine.UI.Button>(rest, "Knopf") is { } knopf && Laufzeit.Klicken(knopf) is string grund)
                    Melden("Knopf „" + knopf.name + "“ " + grund + ".");
                return true;
            case "tippe":
                string[] feldUndText = rest.Split(' ', 2);
                if (Finden<TMP_InputField>(feldUndText[0], "Eingabefeld") is { } feld) feld.text = feldUndText.Length > 1 ? feldUndText[1] : "";
                return true;
            case "deute":
                if (Finden<Transform>(rest, "Objekt") is { } ziel) Laufzeit.Zeigen(ziel.gameObject);
                return true;
            case "achse" when Zahl(rest.Split(' ').Last(), out float wert):
                Laufzeit.AchseSetzen(rest.Substring(0, rest.LastIndexOf(' ')).Trim(), wert);
                return true;
            case "maus" when rest.Split(' ') is { Length: 2 } d && Zahl(d[0], out float dx) && Zahl(d[1], out float dy):
                Laufzeit.AchseFuerEinenFrame("Mouse X", dx);
                Laufzeit.AchseFuerEinenFrame("Mouse Y", dy);
                return true;
            case "taste" when rest.Split(' ') is { Length: 2 } t && Enum.TryParse(t[0], true, out KeyCode taste) && t[1] is "an" or "aus":
                Laufzeit.TasteSetzen(taste, t[1] == "an");
                return true;
            case "zustand" when rest.LastIndexOf(' ') > 0:
                if (Finden<Animator>(rest.Substring(0, rest.LastIndexOf(' ')), "Animator") is { } animator
                    && !animator.ZustandBetreten(rest.Split(' ').Last()))
                    Melden("Zustand „" + rest.Split(' ').Last() + "“ gibt es nicht.");
                return true;
            case "annehmen":
                if (!Steamworks.SteamNetz.EinladungAnnehmen()) Melden("Keine Einladung zum Annehmen.");
                return false;
            case "warte" when Zahl(rest, out float sekunden):
                wartenBis = Time.time + sekunden;
                return false;
            case "zeige":
                if (rest == "") Bildschirm.Zeigen(true);
                else if (Finden<Transform>(rest, "Objekt") is { } objekt) Console.Write(Bildschirm.Text(objekt.gameObject));
                return false;
            case "ende":
                Application.Quit();
                return false;
            default:
                Melden("Unbekannter Befehl: " + zeile.Trim() + ". Befehle: " + Befehle);
                return false;
        }
    }

    static bool Zahl(string text, out float wert) => float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out wert);

    /// <summary>A shown object by name or path ("A/B"); "#n" picks the n-th where several share it.</summary>
    static T Finden<T>(string name, string art) where T : Component
    {
        int nummer = 1;
        int raute = name.LastIndexOf(" #", StringComparison.Ordinal);
        if (raute > 0 && int.TryParse(name.Substring(raute + 2), out nummer)) name = name.Substring(0, raute).Trim();
        List<T> treffer = Laufzeit.AlleObjekte().Where(o => o.activeInHierarchy && Laufzeit.PfadPasst(o, name))
            .Select(o => o.GetComponent<T>()).Where(k => k != null).ToList();
        if (nummer >= 1 && nummer <= treffer.Count) return treffer[nummer - 1];
        Melden(treffer.Count == 0 ? art + " „" + name + "“ ist nicht auf dem Bildschirm." : "Es gibt nur " + treffer.Count + "-mal „" + name + "“.");
        return null;
    }
}
