/*
 * Runs whole levels through Spieler: a lone LAN host, or a host and guest from LanTests.Lobby,
 * starts a level, and the tests read figure positions, turns, animation values, texture offsets
 * and spell effects off the printed screens. Spielerfigur, Zeile and Vektor turn screen lines into
 * strings and float arrays for the assertions.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// Positions, in screen format, at which the own figure may start.
    /// </summary>
    static readonly string[] SpawnPunkte = { "(5.00, 0.00, 5.00)", "(-5.00, 0.00, 5.00)", "(0.00, 0.00, -5.00)" };

    // The host picks the level with the arrows (1 Galgenspiel, 2 Landschaft, 3 GeisterVilla) and starts it.
    static void Starten(Spieler host, string level)
    {
        // Waiting for the host's own lobby row makes sure the lobby, with its arrows and start
        // button, is showing before the clicks.
        host.WarteAuf("TextNameFreund \"(Host) Spieler 1\"");
        // Only Landschaft clicks right; any other name clicks left once.
        host.Tippe(level == "Landschaft" ? "klicke NachRechtsBTN" : "klicke NachLinksBTN", "klicke StartBTN");
        host.WarteAuf("=== Bildschirm: " + level);
    }

    static Spieler Allein(string level)
    {
        var host = new Spieler();
        // On failure Versuchen ends the program before rethrowing.
        Spieler.Versuchen(host, h =>
        {
            h.Tippe("klicke HostLANBTN");
            Starten(h, level);
        });
        return host;
    }

    // Position and turn of the figure whose camera is on (the own one) or off (another player's copy).
    static string Spielerfigur(string bild, bool eigene) =>
        Regex.Match(bild, @"Spieler\(Clone\) bei (\(.*?\) Drehung \(.*?\))\n  Koerper\n    Kamera Kamera " + (eigene ? "an" : "aus")).Groups[1].Value;

    static string Zeile(string bild, string name) => bild.Split('\n').First(z => z.TrimStart().StartsWith(name + " "));

    /// <summary>
    /// Reads the numbers after the escaped label: "bei (5.00, 0.00, 5.00)" gives [5, 0, 5], and
    /// "_MainTex-Versatz (0.00, 0.25)" gives [0, 0.25] because the absent third group is dropped;
    /// no match gives an empty array.
    /// </summary>
    static float[] Vektor(string zeile, string nach) =>
        Regex.Match(zeile, Regex.Escape(nach) + @" \(([-\d.]+), ([-\d.]+)(?:, ([-\d.]+))?\)").Groups.Values.Skip(1)
            .Where(g => g.Success).Select(g => float.Parse(g.Value, CultureInfo.InvariantCulture)).ToArray();

    [Fact]
    public void EigeneFigurStartetAmSpawnpunktUndLaeuftWohinSieSchaut()
    {
        using var host = Allein("Landschaft");
        string start = host.WarteAuf("Kamera Kamera an");
        // The part before " Drehung" is the own figure's position.
        Assert.Contains(Spielerfigur(start, true).Split(" Drehung")[0], SpawnPunkte);

        // turned right by 90 degrees the figure walks along +x; looking up changes neither direction nor speed
        string gedreht = host.Zeige("maus 45 0", "achse Vertical 1", "warte 0.5", "achse Vertical 0");
        string hoch = host.Zeige("maus 0 30", "achse Vertical 1", "warte 0.5", "achse Vertical 0");
        // A mouse move of 45 turns the camera to 90 degrees around y; 30 more upward gives an x
        // angle of 300, the same angle as −60.
        Assert.Contains("Kamera Kamera an Drehung (0.00, 90.00, 0.00)", gedreht);
        Assert.Contains("Kamera Kamera an Drehung (300.00, 90.00, 0.00)", hoch);
        // "bei " is put back because Spielerfigur's group starts at the position.
        float[] vorher = Vektor("bei " + Spielerfigur(start, true), "bei"), mitte = Vektor("bei " + Spielerfigur(gedreht, true), "bei"),
            jetzt = Vektor("bei " + Spielerfigur(hoch, true), "bei");
        // Both walks keep y and z, so the figure moved along x only.
        Assert.Equal(new[] { vorher[1], vorher[2], vorher[1], vorher[2] }, new[] { mitte[1], mitte[2], jetzt[1], jetzt[2] });
        Assert.True(mitte[0] > vorher[0] + 3, "entlang x gelaufen: " + mitte[0]);
        // Looking up leaves the x distance of a half-second walk the same, within 1 unit.
        Assert.Equal(mitte[0] - vorher[0], jetzt[0] - mitte[0], 1f);
    }

    [Fact]
    public void JederSiehtDieFigurenDerAnderenWoSieStehen()
    {
        var (host, gast) = LanTests.Lobby();
        using (host)
        using (gast)
        {
            Starten(host, "Landschaft");
            gast.WarteAuf("=== Bildschirm: Landschaft");
            host.Tippe("maus 30 0", "achse Vertical 1", "warte 0.5", "achse Vertical 0");
            gast.Tippe("maus -20 0", "achse Horizontal 1", "warte 0.3", "achse Horizontal 0");
            // After 0.8 s each reads its own figure; both must have turned.
            string hostFigur = Spielerfigur(host.Zeige("warte 0.8"), true), gastFigur = Spielerfigur(gast.Zeige("warte 0.8"), true);
            Assert.DoesNotContain("Drehung (0.00, 0.00, 0.00)", hostFigur + gastFigur);
            // Within 2 seconds each must see the other's copy, the figure with its camera off,
            // with exactly the same printed position and turn.
            gast.Warte(b => Spielerfigur(b, false) == hostFigur, "die Figur des Hosts wie bei ihm: " + hostFigur, 2);
            host.Warte(b => Spielerfigur(b, false) == gastFigur, "die Figur des Gasts wie bei ihm: " + gastFigur, 2);
        }
    }

    [Fact]
    public void FigurLaeuftDrehtSichUndBleibtAmBoden()
    {
        using var spieler = Allein("Landschaft");
        spieler.WarteAuf("Figur bei (0.00, 0.00, 2.00)", "isWalking=False");
        spieler.Tippe("achse Horizontal 0.5", "achse Vertical 1");
        spieler.WarteAuf("horizontal=0.50, isWalking=True, vertical=1.00");
        spieler.Tippe("achse Horizontal 0", "achse Vertical 0", "maus 18 0", "achse Vertical 1", "warte 0.5", "achse Vertical 0");
        // The turn, the idle animation and an x beyond 3 must all appear on one screen.
        string bild = spieler.Warte(b => b.Contains("Drehung (0.00, 90.00, 0.00) Animation {horizontal=0.00, isWalking=False, vertical=0.00}")
            && Vektor(Zeile(b, "Figur"), "bei")[0] > 3, "nach der Drehung entlang x gelaufen und stehen geblieben");
        // The height stays 0 after walking, so the figure keeps to the ground.
        Assert.Equal(0f, Vektor(Zeile(bild, "Figur"), "bei")[1]);
    }

    [Fact]
    public void LevelskripteLaufen()
    {
        using (var landschaft = Allein("Landschaft"))
        {
            // The chest and its material mark the loaded level; the water's offset is read before
            // and after one second.
            float[] vorher = Vektor(Zeile(landschaft.WarteAuf("Truhe bei", "Material Truhe"), "Wasser"), "_MainTex-Versatz");
            float[] nachher = Vektor(Zeile(landschaft.Zeige("warte 1"), "Wasser"), "_MainTex-Versatz");
            Assert.True(nachher[0] == 0 && nachher[1] > vorher[1], "Wasser zieht entlang y");
        }
        using var villa = Allein("GeisterVilla");
        villa.WarteAuf("IconPreview\n  icon0 <Feuerball>\n  icon1 <Heilung>\n  icon2 <Nova>\n");
        float[] nebel = Vektor(Zeile(villa.Bildschirm, "Nebel"), "_MainTex-Versatz");
        Assert.True(nebel[0] > 0 && nebel[1] == 0, "Nebel zieht entlang x");
    }

    [Fact]
    public void ZauberErscheinenNachIhrerVerzoegerungAnIhremOrt()
    {
        using var spieler = Allein("GeisterVilla");
        foreach (string zustand in new[] { "CastEffekt", "Feuerball", "Heilung", "Nova" }) spieler.Tippe("zustand Statue " + zustand);
        spieler.Tippe("zustand Zauberer CastEffekt", "zustand Zauberer Feuerball", "zustand Zauberer Heilung", "zustand Zauberer Nova", "zustand Zauberer Tanz");
        string frueh = spieler.WarteAuf("RechteHand\n    CastEffekt(Clone) bei (0.50, 1.50, 10.50)");
        // Nova is not there yet when CastEffekt first shows, because effects come after delays.
        Assert.DoesNotContain("Nova(Clone)", frueh);
        spieler.WarteAuf("Feuerball(Clone) bei (0.50, 1.50, 10.50)", "Heilung(Clone) bei (-0.50, 1.50, 10.50)", "Nova(Clone) bei (0.00, 0.00, 10.00)");
        spieler.WarteAufMeldung("! Zustand „Tanz“ gibt es nicht.");
        Assert.Equal(4, Regex.Matches(spieler.Bildschirm, @"(CastEffekt|Feuerball|Heilung|Nova)\(Clone\)").Count);
    }

    [Fact]
    public void BeendenKnopfImLevelBeendetDasProgramm()
    {
        using var spieler = Allein("GeisterVilla");
        spieler.Tippe("klicke BeendenBTN");
        Assert.True(spieler.Beendet(5));
        Assert.Equal(0, spieler.ExitCode);
    }
}
