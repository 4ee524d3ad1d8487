using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static partial class Szenen
{
    // Drawn in this order: xPanel covers the keyboard; the word field and the result panel lie above it.
    static void Galgenspiel()
    {
        GameObject canvas = Objekt("Canvas");
        var levelManager = Objekt("LevelManager").AddComponent<LevelManagerGalgenSpiel>();
        TextMeshProUGUI hinweis = Text("HinweisText", canvas);
        List<TextMeshProUGUI> punkte = Enumerable.Range(1, 4).Select(i => Text("PunkteSpieler" + i, canvas)).ToList();
        punkte.ForEach(p => p.gameObject.SetActive(false));

        GameObject galgen = Objekt("Galgen", canvas, false);
        List<GameObject> teile = Enumerable.Range(1, 10).Select(i => Bild("GalgenTeil" + i, galgen, Sprite("GalgenTeil" + i)).gameObject).ToList();
        teile.ForEach(t => t.SetActive(false));
        GameObject wortPanel = Objekt("WortPanel", canvas, false);
        GameObject wortReihe = Objekt("WortPanelReihe", wortPanel);

        GameObject tastatur = Objekt("TastaturPanel", canvas, false);
        for (int n = 1; n <= 26; n++)
        {
            GameObject reihe = tastatur.transform.Find(n <= 13 ? "Reihe1" : "Reihe2")?.gameObject ?? Objekt(n <= 13 ? "Reihe1" : "Reihe2", tastatur);
            Knopf("BuchstabenBTN (" + n + ")", reihe, ((char)('A' + n - 1)).ToString(), levelManager, "BTNBuchstabenGedrueckt", n);
        }
        GameObject xPanel = Bild("XPanel", canvas, Sprite("X"), true).gameObject;
        xPanel.SetActive(false);
        GameObject hinweisPanel = Objekt("HinweisPanel", canvas, false);
        Text("HinweisPanelText", hinweisPanel, "Du bist dran: wähle einen Buchstaben!");

        GameObject eingabe = Objekt("EingabePanel", canvas, false);
        Objekt("EingabefeldDesSuchworts", eingabe).AddComponent<TMP_InputField>();
        Button starten = Knopf("BTNGalgenSpielStarten", eingabe, "Wort bestätigen", levelManager, "GalgenSpielStarten");
        GameObject ergebnis = Objekt("GewonnenVerlorenPanel", canvas, false);
        Objekt("GewonnenVerlorenInfo", ergebnis).AddComponent<TMP_InputField>();
        Knopf("GewonnenVerlorenInfoBTN", ergebnis, "Neue Runde", levelManager, "GewonnenVerlorenInfoBTNGedrueckt");

        GameObject toene = Objekt("Toene");
        AudioSource Ton(string name) => Objekt(name, toene).AddComponent<AudioSource>();
        GameObject Feld(string name, string text) => Laufzeit.Vorlage(() => Knopf(name, null, text, null, null).gameObject);

        Setzen(levelManager, ("gewonnenVerlorenPanel", ergebnis), ("xPanel", xPanel), ("hinweisPanel", hinweisPanel),
            ("tastaturPanel", tastatur), ("wortPanel", wortPanel), ("wortPanelReihe", wortReihe), ("galgen", galgen),
            ("hinweisText", hinweis), ("punkteSpielerAnsichtListe", punkte), ("eingabePanel", eingabe), ("galgenSpielStartenBTN", starten),
            ("PrefabSuchBuchstabenBTN", Feld("SuchBuchstabeBTN", "")), ("PrefabSuchBuchstabenLEERBTN", Feld("SuchBuchstabeLEERBTN", " ")),
            ("galgenMaennchenListe", teile), ("spielVerlorenSound", Ton("Verloren")), ("spielGewonnenSound", Ton("Gewonnen")),
            ("spielMelodieSound", Ton("Melodie")), ("spielStartenBTNSound", Ton("StartKnopf")), ("spielStartenGongSound", Ton("Gong")),
            ("buchstabeRichtigSound", Ton("Richtig")), ("buchstabeFalschSound", Ton("Falsch")));
    }
}
