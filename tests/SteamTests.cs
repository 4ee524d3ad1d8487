/*
 * Plays Steam menus and lobbies with several Spieler processes that share one temporary folder as
 * their Steam folder, and reads the JSON files in its benutzer and lobbys subfolders. xUnit makes
 * a new instance for each test, so each test gets a fresh folder, which Dispose deletes with its
 * contents. Starten passes the user name and friend list, waits for the green Steam indicator, and
 * ends the process if it does not appear.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

public class SteamTests : IDisposable
{
    readonly string ordner = Directory.CreateTempSubdirectory("steam").FullName;

    public void Dispose() => Directory.Delete(ordner, true);

    Spieler Starten(string name, string freunde = "")
    {
        var spieler = new Spieler(name, ordner, freunde);
        Spieler.Versuchen(spieler, s => s.WarteAuf("SteamAnzeige <gruen>"));
        return spieler;
    }

    // The SteamID that the shared folder gives that user.
    string SteamId(string name) => Directory.GetFiles(Path.Combine(ordner, "benutzer"))
        .Single(d => JsonDocument.Parse(File.ReadAllText(d)).RootElement.GetProperty("Name").GetString() == name).Split('/').Last();

    [Fact]
    public void MitSteamBenutzerZeigtDasMenueSteam()
    {
        using var anna = Starten("Anna");
        // The displayed Steam IP is the SteamID, the name of Anna's file in the benutzer folder.
        anna.WarteAuf("HostSteamBTN [", "ClientSteamBTN [", "\"Anna Steam-IP " + SteamId("Anna") + "\"");
    }

    [Fact]
    public void SteamHostOeffnetLobbyMitFreunden()
    {
        using var anna = Starten("Anna", "Ben, Carla");
        anna.Tippe("klicke HostSteamBTN");
        anna.WarteAuf("\"HOST Steam Verbindung wurde geöffnet. Steam-Freunde einladen...\"");
        // Friends appear as rows 0 and 1 in the order of the friend list.
        anna.WarteAuf("TextNameFreund \"(Host) Anna\"", "0\n          TextNameFreund \"Ben\"\n        1\n          TextNameFreund \"Carla\"");
        anna.WarteAuf("HinweisText \"Nordlicht's Lobby\"");
        // Single requires exactly one lobby file, whose host address is Anna's SteamID.
        JsonElement lobby = JsonDocument.Parse(File.ReadAllText(Directory.GetFiles(Path.Combine(ordner, "lobbys")).Single())).RootElement;
        Assert.Equal(SteamId("Anna"), lobby.GetProperty("Daten").GetProperty("HostAddress").GetString());
        Assert.Equal("Nordlicht's Lobby", lobby.GetProperty("Daten").GetProperty("name").GetString());
    }

    [Fact]
    public void EingeladenerFreundTrittDerLobbyBei()
    {
        using var anna = Starten("Anna", "Ben, Carla");
        using var carla = Starten("Carla");
        using var ben = Starten("Ben");
        anna.Tippe("klicke HostSteamBTN");
        // Inviting is locked until a friend is selected.
        anna.WarteAuf("EinladenButton [Einladen] gesperrt");
        // Pointing at row 1 beside the name only logs a notice.
        anna.Tippe("deute 1");
        anna.Warte(_ => anna.Log.Contains("Nicht auf den Namen"), "kein Umschalten neben dem Namen");
        anna.Tippe("deute 1/TextNameFreund");
        anna.WarteAuf("TextNameFreund \"Carla\" (grün)", "EinladenButton [Einladen]\n");
        // Pointing at the name again deselects Carla and locks the button; the third time selects
        // her for the invite.
        anna.Tippe("deute 1/TextNameFreund");
        anna.WarteAuf("TextNameFreund \"Carla\"\n", "EinladenButton [Einladen] gesperrt");
        anna.Tippe("deute 1/TextNameFreund", "klicke EinladenButton");
        carla.Warte(_ => carla.Log.Contains("SpielEinladung erhalten von:Anna"), "die Einladung im Log");
        carla.Tippe("klicke ClientSteamBTN", "annehmen");
        carla.WarteAuf("TextNameFreund \"(Host) Anna\"", "TextNameFreund \"Carla\"", "\"Lobby wurde erfolgreich betreten\"");
        anna.WarteAuf("TextNameFreund \"(Host) Anna\"", "Spielerzeile(Clone)\n        TextNameFreund \"Carla\"");
        // Ben was not selected, so no invitation may reach his log.
        Assert.DoesNotContain("SpielEinladung", ben.Log);
    }

    [Fact]
    public void SteamBeitretenUeberDieLobbylisteDieNurLaufendeLobbysZeigt()
    {
        // A lobby hosted by a program that has since ended must not be listed, so exactly one
        // entry is expected.
        using (var beendet = Starten("Anna"))
        {
            beendet.Tippe("klicke HostSteamBTN");
            beendet.WarteAuf("TextNameFreund \"(Host) Anna\"");
        }
        using var anna = Starten("Anna");
        using var ben = Starten("Ben");
        anna.Tippe("klicke HostSteamBTN");
        anna.WarteAuf("TextNameFreund \"(Host) Anna\"");
        // Zeige returns the screen one second after opening the list.
        string liste = ben.Zeige("klicke ClientSteamBTN", "warte 1");
        Assert.Single(Regex.Matches(liste, "LobbyName \"Nordlicht's Lobby\""));
        ben.Tippe("klicke BeitretenBTN");
        ben.WarteAuf("TextNameFreund \"(Host) Anna\"", "TextNameFreund \"Ben\"");
        anna.WarteAuf("TextNameFreund \"(Host) Anna\"", "Spielerzeile(Clone)\n        TextNameFreund \"Ben\"");

        // back in the menu, the list shows the lobby again instead of joining it at once
        ben.Tippe("klicke ZurueckBTN");
        ben.WarteAuf("HostLANBTN");
        Assert.Single(Regex.Matches(ben.Zeige("klicke ClientSteamBTN", "warte 1"), "LobbyName \"Nordlicht's Lobby\""));
    }

    [Fact]
    public void OhneOffeneLobbyBleibtDieListeLeer()
    {
        using var ben = Starten("Ben");
        // With no lobby open, the list asks for a choice and holds no entries.
        string bild = ben.Zeige("klicke ClientSteamBTN", "warte 1");
        Assert.Contains("\"Bitte wähle eine SteamLobby.\"", bild);
        Assert.DoesNotContain("LobbyEintrag", bild);

        // after looking for Steam games, a LAN game still opens
        ben.Tippe("klicke ZurueckBTN");
        ben.WarteAuf("HostLANBTN");
        ben.Tippe("klicke HostLANBTN");
        ben.WarteAuf("TextNameFreund \"(Host) Ben\"", "StartBTN [Start]");
    }
}
