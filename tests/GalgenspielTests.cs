/*
 * Drives hangman rounds in a LAN lobby through several Spieler instances and checks each player's
 * screen text. Runde builds the lobby and starts the game, RundeBegonnen finds the quizmaster,
 * Wort sets the word and Dran finds who may guess. Calls must follow the game's order: Wort only
 * after RundeBegonnen, Dran only after Wort. Letter buttons are numbered by alphabet position, so
 * BuchstabenBTN (1) is A, (12) is L and (26) is Z.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class GalgenspielTests
{
    /// <summary>
    /// QuizmasterText and Warten are quoted on-screen texts, while AmZug is the name of the hint
    /// panel shown only to the player whose turn it is.
    /// </summary>
    const string QuizmasterText = "\"Du bist in dieser Runde der Quizmaster\"", AmZug = "HinweisPanelText", Warten = "\"Warten auf den Quizmaster...\"";

    /// <summary>A LAN lobby of that many players whose host starts the hangman game; the first round has begun.</summary>
    sealed class Runde : IDisposable
    {
        public readonly Spieler[] alle;

        public Runde(int anzahl)
        {
            // Index 0 becomes the host, and the others join in array order.
            alle = Enumerable.Range(0, anzahl).Select(_ => new Spieler()).ToArray();
            Spieler.Versuchen(this, r => r.Beginnen());
        }

        void Beginnen()
        {
            int anzahl = alle.Length;
            alle[0].Tippe("klicke HostLANBTN");
            alle[0].WarteAuf("(Host) Spieler 1");
            foreach (Spieler gast in alle.Skip(1))
            {
                gast.Tippe("klicke ClientLANBTN");
                // Each guest must show up on the host before the next one joins, so lobby number
                // "Spieler n" equals the array index plus one.
                alle[0].WarteAuf("\"Spieler " + (Array.IndexOf(alle, gast) + 1) + "\"");
            }
            // The last guest seeing its own entry shows that the full list has reached the joining
            // side.
            alle.Last().WarteAuf("\"Spieler " + anzahl + "\"");
            alle[0].Tippe("klicke StartBTN");
            RundeBegonnen();
        }

        // Whose screen names the quizmaster when a round begins.
        public void RundeBegonnen()
        {
            // Requiring that no GalgenTeil and no GewonnenVerlorenPanel is on screen keeps a
            // leftover screen from the previous round from counting as the new round's start.
            foreach (Spieler s in alle)
                s.Warte(b => (b.Contains(QuizmasterText) || b.Contains(Warten)) && !b.Contains("GalgenTeil") && !b.Contains("GewonnenVerlorenPanel"), "den Rundenbeginn");
            // Single throws unless exactly one player sees the quizmaster text.
            Quizmaster = alle.Single(s => s.Bildschirm.Contains(QuizmasterText));
        }

        public Spieler Host => alle[0];
        public Spieler Quizmaster;
        public Spieler[] Rater => alle.Where(s => s != Quizmaster).ToArray();

        public void Wort(string wort)
        {
            // The word is typed into the field before the start button is clicked.
            Quizmaster.Tippe("tippe EingabefeldDesSuchworts " + wort, "klicke BTNGalgenSpielStarten");
            // Key Z, the last key, and at least one letter field on every screen mean the board is
            // fully built.
            foreach (Spieler s in alle) s.WarteAuf("BuchstabenBTN (26) [Z]", "SuchBuchstabeBTN(Clone)");
        }

        /// <summary>
        /// Each player waits until it shows either the hint or the blocking X panel; Single then
        /// demands that exactly one of them has the hint.
        /// </summary>
        public Spieler Dran() => alle.Single(s => s.Warte(b => b.Contains(AmZug) || b.Contains("XPanel <X>"), "Hinweis oder X").Contains(AmZug));

        public void Dispose()
        {
            foreach (Spieler s in alle) s.Dispose();
        }
    }

    /// <summary>
    /// Escape is needed because "(Clone)" and "[" are regex metacharacters; matches do not overlap.
    /// </summary>
    static int Anzahl(string bild, string text) => Regex.Matches(bild, Regex.Escape(text)).Count;

    [Fact]
    public void DieRundeBeginntMitEinemQuizmasterUndDenPunkten()
    {
        using var runde = new Runde(2);
        Spieler quizmaster = runde.Quizmaster;
        quizmaster.WarteAuf("EingabefeldDesSuchworts Eingabe[]", "BTNGalgenSpielStarten");
        Assert.Contains(Warten, runde.Rater[0].Bildschirm);
        Assert.DoesNotContain("EingabePanel", runde.Rater[0].Bildschirm);
        foreach (Spieler s in runde.alle) s.WarteAuf("\"Spieler 1: 0 Punkte\"", "\"Spieler 2: 0 Punkte\"");
    }

    [Fact]
    public void DasWortErscheintAlsFelderMitLeerfeldUndTastatur()
    {
        using var runde = new Runde(2);
        runde.Wort("HALLO WELT");
        foreach (Spieler s in runde.alle)
        {
            string bild = s.WarteAuf("SuchBuchstabeLEERBTN(Clone)");
            // "HALLO WELT" has nine letters and one space, so nine hidden fields and one blank
            // field.
            Assert.Equal(9, Anzahl(bild, "SuchBuchstabeBTN(Clone) []"));
            Assert.Equal(1, Anzahl(bild, "SuchBuchstabeLEERBTN(Clone)"));
        }
        // With two players the only guesser must have the first turn.
        Assert.Same(runde.Rater[0], runde.Dran());
        runde.Quizmaster.WarteAuf("XPanel <X>");
    }

    [Fact]
    public void BuchstabenGehenReihumUndNurDerRaterAmZugDrueckt()
    {
        using var runde = new Runde(3);
        runde.Wort("HALLO WELT");
        Spieler erster = runde.Dran();
        Spieler zweiter = runde.Rater.Single(s => s != erster);
        // The second guesser and the quizmaster try A out of turn, and both clicks must be
        // reported as covered by the X panel.
        zweiter.Tippe("klicke BuchstabenBTN (1)");
        runde.Quizmaster.Tippe("klicke BuchstabenBTN (1)");
        zweiter.WarteAufMeldung("verdeckt von XPanel");
        runde.Quizmaster.WarteAufMeldung("verdeckt von XPanel");

        // L occurs three times in HALLO WELT, so all three fields reveal it on every screen and
        // the key locks.
        erster.Tippe("klicke BuchstabenBTN (12)");
        foreach (Spieler s in runde.alle)
            Assert.Equal(3, Anzahl(s.WarteAuf("BuchstabenBTN (12) [L] gesperrt"), "SuchBuchstabeBTN(Clone) [L]"));
        zweiter.WarteAuf(AmZug);
        erster.WarteAuf("XPanel <X>");
        // The trailing newline shows that A is not locked, so the blocked clicks had no effect.
        Assert.Contains("BuchstabenBTN (1) [A]\n", runde.Host.Bildschirm);

        // Q is not in the word, so the first gallows part appears and the turn passes back to the
        // first guesser.
        zweiter.Tippe("klicke BuchstabenBTN (17)");
        foreach (Spieler s in runde.alle) s.WarteAuf("BuchstabenBTN (17) [Q] gesperrt", "GalgenTeil1 <GalgenTeil1>");
        erster.WarteAuf(AmZug);
    }

    [Fact]
    public void AlleBuchstabenGefundenGewinnenDieRater()
    {
        using var runde = new Runde(2);
        runde.Wort("Hallo");
        // 8, 1, 12 and 15 are H, A, L and O, every letter of "Hallo".
        foreach (int n in new[] { 8, 1, 12, 15 }) runde.Rater[0].Tippe("klicke BuchstabenBTN (" + n + ")");
        runde.Rater[0].WarteAuf("Eingabe[Du hast gewonnen!]");
        runde.Quizmaster.WarteAuf("Eingabe[Du hast verloren!]");
    }

    [Fact]
    public void ZehnFehlerVerlierenDieRater()
    {
        using var runde = new Runde(2);
        runde.Wort("Ja");
        // Buttons 11 to 20 are K to T, none of them in "JA", so there are ten misses; the word is
        // revealed in capitals.
        foreach (int n in Enumerable.Range(11, 10)) runde.Rater[0].Tippe("klicke BuchstabenBTN (" + n + ")");
        runde.Rater[0].WarteAuf("GalgenTeil10 <GalgenTeil10>", "Eingabe[Du hast verloren! Das Wort lautete:]", "EingabefeldDesSuchworts Eingabe[JA]");
        runde.Quizmaster.WarteAuf("Eingabe[Du hast gewonnen!]");
    }

    [Fact]
    public void NurDerHostStartetDieNaechsteRunde()
    {
        using var runde = new Runde(2);
        runde.Wort("Ei");
        foreach (int n in new[] { 1, 5, 9 }) runde.Rater[0].Tippe("klicke BuchstabenBTN (" + n + ")");
        foreach (Spieler s in runde.alle) s.WarteAuf("GewonnenVerlorenPanel", "GalgenTeil1 <");
        Spieler gast = runde.alle[1];
        // Only the host gets the button that starts the next round.
        Assert.DoesNotContain("GewonnenVerlorenInfoBTN", gast.Bildschirm);
        runde.Host.Tippe("klicke GewonnenVerlorenInfoBTN");
        runde.RundeBegonnen();
        runde.Wort("Ei");
        // A fresh round must start with no key locked.
        foreach (Spieler s in runde.alle) Assert.DoesNotContain("gesperrt", s.WarteAuf("SuchBuchstabeBTN(Clone) []"));
    }
}
