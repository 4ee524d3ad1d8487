/*
 * Checks the LAN lobby from the outside with two or more Spieler instances: hosting, joining,
 * leaving, choosing the minigame and starting it. Lobby is the shared setup that gives a host and
 * a guest who both see each other, and the tests own and dispose both players. The checks work on
 * screen text, on messages and on each player's Log.
 */
using System;
using Xunit;

public class LanTests
{
    /// <summary>
    /// The host appears in the list as "(Host) Spieler 1", the first guest as "Spieler 2".
    /// </summary>
    const string Host = "TextNameFreund \"(Host) Spieler 1\"", Gast = "TextNameFreund \"Spieler 2\"";

    /// <summary>A LAN host and a guest in its lobby; both lobbies list both players.</summary>
    internal static (Spieler host, Spieler gast) Lobby()
    {
        // Nothing owns the two players until Lobby returns, so the catch disposes both before
        // rethrowing the failure.
        var host = new Spieler();
        var gast = new Spieler();
        try
        {
            host.Tippe("klicke HostLANBTN");
            // The guest joins only after the host shows its own entry, so a server is already
            // there to join.
            host.WarteAuf(Host);
            gast.Tippe("klicke ClientLANBTN");
            host.WarteAuf(Host, Gast);
            gast.WarteAuf(Host, Gast);
            return (host, gast);
        }
        catch
        {
            host.Dispose();
            gast.Dispose();
            throw;
        }
    }

    [Fact]
    public void HostLanOeffnetDieLobby()
    {
        using var host = new Spieler();
        host.Tippe("klicke HostLANBTN");
        host.WarteAuf(Host, "StartBTN [Start]", "NachLinksBTN [<]", "NachRechtsBTN [>]",
            "\"Lobby(LAN) wurde eröffnet. Warten auf Mitspieler...\"");
    }

    [Fact]
    public void GastTrittBeiUndBeideSehenBeideSpieler()
    {
        var (host, gast) = Lobby();
        using (host)
        using (gast)
        {
            string bild = gast.WarteAuf("\"Lobby wurde erfolgreich betreten\"");
            Assert.DoesNotContain("StartBTN", bild);
            Assert.DoesNotContain("NachLinksBTN", bild);
            // Both logs must be free of "[Fehler]" entries.
            Assert.DoesNotContain("[Fehler]", host.Log + gast.Log);
        }
    }

    [Fact]
    public void BeitretenOhneHostFuehrtZurueckInsMenue()
    {
        using var gast = new Spieler();
        gast.Tippe("klicke ClientLANBTN");
        gast.WarteAufMeldung("\"Lobby verlassen - keine Verbindung zum Server.\"");
        // The menu counts as reached only when the lobby panel has gone as well.
        gast.Warte(b => b.Contains("HostLANBTN") && !b.Contains("LobbyPanel"), "das Menü ohne Lobby");
    }

    [Fact]
    public void ZweiterLanHostWirdGastDesErsten()
    {
        using var erster = new Spieler();
        using var zweiter = new Spieler();
        erster.Tippe("klicke HostLANBTN");
        erster.WarteAuf(Host);
        // A second host click while a LAN host is running makes this player join as guest, so it
        // gets no StartBTN and logs the notice about multiple servers.
        zweiter.Tippe("klicke HostLANBTN");
        erster.WarteAuf(Host, Gast);
        Assert.DoesNotContain("StartBTN", zweiter.WarteAuf(Host, Gast, "ZurueckBTN [Zurück]"));
        Assert.Contains("mehrere Server zu eröffnen", zweiter.Log);
        // The first player's selection reaching the second's screen proves the second is really
        // connected.
        erster.Tippe("klicke NachRechtsBTN");
        zweiter.WarteAuf("SpielAuswahlBild <Landschaft>");
        zweiter.Tippe("klicke ZurueckBTN");
        zweiter.Warte(b => b.Contains("HostLANBTN") && !b.Contains("LobbyPanel"), "das Menü beim zweiten");
        // The first lobby must drop the second player once it leaves.
        erster.Warte(b => b.Contains(Host) && !b.Contains(Gast), "die Lobby ohne den zweiten");
    }

    [Fact]
    public void NurDerHostWaehltDasMinispielUndAlleSehenDasBild()
    {
        var (host, gast) = Lobby();
        using (host)
        using (gast)
        {
            // If the guest's right click counted, the host's left click would land elsewhere;
            // GeisterVilla on the guest shows it was ignored.
            gast.Tippe("klicke NachRechtsBTN");
            host.Tippe("klicke NachLinksBTN");
            gast.WarteAuf("SpielAuswahlBild <GeisterVilla>");
            // From GeisterVilla two right clicks pass Galgenspiel and reach Landschaft.
            host.Tippe("klicke NachRechtsBTN", "klicke NachRechtsBTN");
            host.WarteAuf("SpielAuswahlBild <Landschaft>");
            gast.WarteAuf("SpielAuswahlBild <Landschaft>");
            // The guest's two left clicks must change neither screen; Galgenspiel would appear if
            // one of them went through.
            string bilder = gast.Zeige("klicke NachLinksBTN", "klicke NachLinksBTN", "warte 0.5") + host.Bildschirm;
            Assert.Contains("SpielAuswahlBild <Landschaft>", bilder);
            Assert.DoesNotContain("<Galgenspiel>", bilder);
        }
    }

    [Fact]
    public void StartDesHostsLaedtDasMinispielBeiAllen()
    {
        var (host, gast) = Lobby();
        using (host)
        using (gast)
        {
            // One right click selects Landschaft, and starting it must load it on both machines.
            host.Tippe("klicke NachRechtsBTN", "klicke StartBTN");
            host.WarteAuf("=== Bildschirm: Landschaft");
            gast.WarteAuf("=== Bildschirm: Landschaft");
        }
    }

    [Fact]
    public void GastGehtUndDerHostKannTrotzdemStarten()
    {
        var (host, gast) = Lobby();
        using (host)
        using (gast)
        {
            // After the guest leaves, the host starts with the unchanged selection, which loads
            // Galgenspiel.
            gast.Tippe("klicke ZurueckBTN");
            gast.Warte(b => b.Contains("HostLANBTN") && !b.Contains("LobbyPanel"), "das Menü beim Gast");
            host.Warte(b => b.Contains(Host) && !b.Contains(Gast), "die Lobby ohne Gast");
            host.Tippe("klicke StartBTN");
            host.WarteAuf("=== Bildschirm: Galgenspiel");

            // once the game runs, a player who joins is turned away and lands in the menu
            gast.Tippe("klicke ClientLANBTN");
            gast.WarteAufMeldung("\"Lobby verlassen - keine Verbindung zum Server.\"");
            gast.Warte(b => b.Contains("HostLANBTN") && !b.Contains("LobbyPanel"), "das Menü beim abgewiesenen Gast");
            // Turning away the late guest must not put an error in the host's log.
            Assert.DoesNotContain("[Fehler]", host.Log);
        }
    }

    [Fact]
    public void HostGehtUndDerGastLandetImMenue()
    {
        var (host, gast) = Lobby();
        using (host)
        using (gast)
        {
            // When the host leaves, the guest loses its server and must fall back to the menu.
            host.Tippe("klicke ZurueckBTN");
            host.Warte(b => b.Contains("HostLANBTN") && !b.Contains("LobbyPanel"), "das Menü beim Host");
            gast.WarteAufMeldung("\"Lobby verlassen - keine Verbindung zum Server.\"");
            gast.Warte(b => b.Contains("HostLANBTN") && !b.Contains("LobbyPanel"), "das Menü beim Gast");
        }
    }
}
