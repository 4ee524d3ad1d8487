/*
 * Checks the start menu with a Spieler that has no Steam user: the shown buttons, the window
 * toggle, the delayed quit, and that bad commands are only reported.
 */
using System.Diagnostics;
using Xunit;

public class MenueTests
{
    [Fact]
    public void StartZeigtDasMenueOhneSteam()
    {
        using var spieler = new Spieler();
        string bild = spieler.WarteAuf("\"Ein Spiel eröffnen oder offenes Spiel suchen?\"", "HostLANBTN [", "ClientLANBTN [", "SteamAnzeige <rot>");
        Assert.DoesNotContain("Steam-Spiel", bild);
        Assert.DoesNotContain("LobbyPanel", bild);
        Assert.DoesNotContain("[Fehler]", spieler.Log);
    }

    [Fact]
    public void FensterknopfWechseltZwischenVollbildUndFenster()
    {
        using var spieler = new Spieler();
        spieler.WarteAuf("Fenster: FullScreenWindow");
        spieler.Tippe("klicke FensterBTN");
        spieler.WarteAuf("Fenster: Windowed");
        spieler.Tippe("klicke FensterBTN");
        spieler.WarteAuf("Fenster: FullScreenWindow");
    }

    [Fact]
    public void BeendenKnopfBeendetNachEinerSekunde()
    {
        using var spieler = new Spieler();
        spieler.Tippe("klicke BeendenBTN");
        spieler.WarteAuf("\"Programm wird beendet...\"");
        // Timing starts once the quit message is shown; the program must still run at 0.6 s and
        // end by 5 s with code 0.
        var uhr = Stopwatch.StartNew();
        Assert.False(spieler.Beendet(0.6));
        Assert.True(spieler.Beendet(5));
        Assert.InRange(uhr.Elapsed.TotalSeconds, 0.6, 5);
        Assert.Equal(0, spieler.ExitCode);
    }

    [Fact]
    public void FalscheEingabenWerdenGemeldetUndDasProgrammLaeuftWeiter()
    {
        using var spieler = new Spieler();
        spieler.Tippe("klicke StartBTN", "springe hoch", "klicke FensterBTN");
        // Messages may already be off the current screen, so they are searched in the whole
        // output; the last click proves the program kept running.
        spieler.WarteAufMeldung("! Knopf „StartBTN“ ist nicht auf dem Bildschirm.");
        spieler.WarteAufMeldung("! Unbekannter Befehl: springe hoch.");
        spieler.WarteAuf("Fenster: Windowed");
    }
}
