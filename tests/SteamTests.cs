using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

public class SteamTests : IDisposable
{
    readonly string ordner = Directory.CreateTempSubdirectory("steam").FullName;

    public void Dispose() => Directory.Delete(ordner, true);

    Spieler Starten(string name)
    {
        var spieler = new Spieler(name, ordner);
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
        anna.WarteAuf("HostSteamBTN [", "ClientSteamBTN [", "\"Anna Steam-IP " + SteamId("Anna") + "\"");
    }

    [Fact]
    public void SteamHostOeffnetLobbyMitFreunden()
    {
        using var ben = Starten("Ben");
        using var anna = Starten("Anna");
        anna.Tippe("klicke HostSteamBTN");
        anna.WarteAuf("\"HOST Steam Verbindung wurde geöffnet. Steam-Freunde einladen...\"");
        anna.WarteAuf("TextNameFreund \"(Host) Anna\"", "0\n          TextNameFreund \"Ben\"");
        anna.WarteAuf("HinweisText \"Nordlicht's Lobby\"");
        JsonElement lobby = JsonDocument.Parse(File.ReadAllText(Directory.GetFiles(Path.Combine(ordner, "lobbys")).Single())).RootElement;
        Assert.Equal(SteamId("Anna"), lobby.GetProperty("Daten").GetProperty("HostAddress").GetString());
        Assert.Equal("Nordlicht's Lobby", lobby.GetProperty("Daten").GetProperty("name").GetString());
    }

    [Fact]
    public void EingeladenerFreundTrittDerLobbyBei()
    {
        using var ben = Starten("Ben");
        using var anna = Starten("Anna");
        anna.Tippe("klicke HostSteamBTN");
        anna.WarteAuf("EinladenButton [Einladen] gesperrt");
        anna.Tippe("deute 0");
        anna.Warte(_ => anna.Log.Contains("Nicht auf den Namen"), "kein Umschalten neben dem Namen");
        anna.Tippe("deute 0/TextNameFreund");
        anna.WarteAuf("TextNameFreund \"Ben\" (grün)", "EinladenButton [Einladen]\n");
        anna.Tippe("deute 0/TextNameFreund");
        anna.WarteAuf("TextNameFreund \"Ben\"\n", "EinladenButton [Einladen] gesperrt");
        anna.Tippe("deute 0/TextNameFreund", "klicke EinladenButton");
        ben.Warte(_ => ben.Log.Contains("SpielEinladung erhalten von:Anna"), "die Einladung im Log");
        ben.Tippe("klicke ClientSteamBTN", "annehmen");
        ben.WarteAuf("TextNameFreund \"(Host) Anna\"", "TextNameFreund \"Ben\"", "\"Lobby wurde erfolgreich betreten\"");
        anna.WarteAuf("TextNameFreund \"(Host) Anna\"", "Spielerzeile(Clone)\n        TextNameFreund \"Ben\"");
    }

    [Fact]
    public void SteamBeitretenUeberDieLobbyliste()
    {
        using var anna = Starten("Anna");
        using var ben = Starten("Ben");
        anna.Tippe("klicke HostSteamBTN");
        anna.WarteAuf("TextNameFreund \"(Host) Anna\"");
        ben.Tippe("klicke ClientSteamBTN");
        ben.WarteAuf("LobbyName \"Nordlicht's Lobby\"");
        ben.Tippe("klicke BeitretenBTN");
        ben.WarteAuf("TextNameFreund \"(Host) Anna\"", "TextNameFreund \"Ben\"");
        anna.WarteAuf("TextNameFreund \"(Host) Anna\"", "Spielerzeile(Clone)\n        TextNameFreund \"Ben\"");
    }

    [Fact]
    public void OhneOffeneLobbyBleibtDieListeLeer()
    {
        using var ben = Starten("Ben");
        string bild = ben.Zeige("klicke ClientSteamBTN", "warte 1");
        Assert.Contains("\"Bitte wähle eine SteamLobby.\"", bild);
        Assert.DoesNotContain("LobbyEintrag", bild);
    }
}
