/*
 * Runs a networked hangman round over Mirror: one randomly chosen player, the quizmaster, types a
 * word, and the others guess letters on an on-screen keyboard. When the client's scene has loaded,
 * the server's own client picks the quizmaster and passes the number through its MirrorPlayer.
 * Each client receives it in QuizmasterInfoVomServerEmpfangen and resets the UI. The word then
 * arrives in RatenVorbereiten, which builds blank tiles. Every relayed letter press lands in
 * GedrueckterBuchstabeVonServerErhalten, which fills tiles, adds gallows parts and ends the round.
 * These steps share the round state in galgenZaehler, rateWort and aktuellerQuizmasterSpieler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LevelManagerGalgenSpiel : MonoBehaviour
{
    
    /// <summary>
    /// The single live instance, set in Awake and read through this static property.
    /// </summary>
    public static LevelManagerGalgenSpiel MeineInstanz { get; private set; }
    [SerializeField] GameObject gewonnenVerlorenPanel;
    [SerializeField] GameObject xPanel;
    [SerializeField] GameObject hinweisPanel;
    [SerializeField] GameObject tastaturPanel;
    [SerializeField] GameObject wortPanel;
    [SerializeField] GameObject wortPanelReihe;
    [SerializeField] GameObject galgen;
    
    [SerializeField] TMPro.TextMeshProUGUI hinweisText;
    /// <summary>
    /// Score labels by player slot; label i belongs to player i of the GameManager list.
    /// </summary>
    [SerializeField] List<TMPro.TextMeshProUGUI> punkteSpielerAnsichtListe = new List<TMPro.TextMeshProUGUI>();

    [SerializeField] GameObject eingabePanel;
    [SerializeField] UnityEngine.UI.Button galgenSpielStartenBTN;

    [SerializeField] GameObject PrefabSuchBuchstabenBTN;
    [SerializeField] GameObject PrefabSuchBuchstabenLEERBTN;

    /// <summary>
    /// Gallows parts, shown in list order. The losing branch fires when galgenZaehler is already 9,
    /// so a full round uses ten entries, indices 0 to 9.
    /// </summary>
    [SerializeField]
    List<GameObject> galgenMaennchenListe = new List<GameObject>();

    // Aktuelle Runde/ derzeitigen Stand
    private int galgenZaehler;
    /// <summary>
    /// A 1-based position in spielerReihenfolgeListe, advanced by GetNummerDesNaechstenSpielers. It
    /// starts at 0, so the first call yields position 1.
    /// </summary>
    [SerializeField] int aktuellerRateSpielerIndex;
    public bool rundeZuEnde;
    /// <summary>
    /// Index into the GameManager player list of this round's quizmaster. The server sets it in
    /// QuizmasterAuswaehlen and each client in QuizmasterInfoVomServerEmpfangen.
    /// </summary>
    [SerializeField] int aktuellerQuizmasterSpieler;
    int aktuellerRatekandidat;
    /// <summary>
    /// This client's own MirrorPlayer object, fetched once the scene has loaded; every command to
    /// the server is sent through it.
    /// </summary>
    GameObject meinMirrorPlayerGO;

   
    private List<int> punkteliste = new List<int>();

    // Festlegung Reihenfolge
    [SerializeField]
    List<int> spielerReihenfolgeListe = new List<int>();

    /// <summary>
    /// The word being guessed, exactly as the quizmaster typed it, spaces included. Each character
    /// is upper-cased when it is compared with a key.
    /// </summary>
    [SerializeField] string rateWort;
    [SerializeField] AudioSource spielVerlorenSound;
    [SerializeField] AudioSource spielGewonnenSound;
    [SerializeField] AudioSource spielMelodieSound;
    [SerializeField] AudioSource spielStartenBTNSound ;
    [SerializeField] AudioSource spielStartenGongSound;
    [SerializeField] AudioSource buchstabeRichtigSound;
    [SerializeField] AudioSource buchstabeFalschSound;

    private void Awake()
    {
        // A second instance destroys its own GameObject and leaves the first one as MeineInstanz.
        if (MeineInstanz != null)
        {
            Debug.LogError("Es ist mehr als ein NetzwerkManager vorhanden" + this.transform + "-" + MeineInstanz);
            Destroy(gameObject);
        }
        else
            MeineInstanz = this;
    }
    private void Start()
    {
        Debug.Log("LevelManagerGalgenSpiel startet meinNetzwerkManager=");


        // Setting up the round starts from this handler once the network manager reports that the
        // scene has loaded on this client.
        MeinNetzwerkManager.MeineInstanz.OnIchBinClientDieSceneIstErfolgreichGeladenWorden += MeinNetzwerkManager_OnIchBinClientSceneGeladen;


        spielMelodieSound.Play();


    }

    public void MeinNetzwerkManager_OnIchBinClientSceneGeladen(object sender, System.EventArgs e)
    {

        //Wir GehenHier davon aus, dass für alle Spieler der GameManager existiert, weil auf der vorhergehenden Szene auch schon die Möglichkeit des Punkteanzeigens bestanden hat.

        meinMirrorPlayerGO = GameManager.MeineInstanz.GetMeinMirrorPlayerGO();

        // Only the client that owns this player object resets the scores and counter. If that
        // client is also the server, it chooses the quizmaster as well.
        if (meinMirrorPlayerGO.GetComponent<Mirror.NetworkIdentity>().isLocalPlayer)
        {
            Debug.Log("in MeinNetzwerkManager_OnIchBinClientDieSceneIstErfolgreichGeladenWorden");

            INITPunkte();
            galgenZaehler = 0;

            if (meinMirrorPlayerGO.GetComponent<Mirror.NetworkIdentity>().isServer)
            {
                //Quizmaster auswählen
                aktuellerQuizmasterSpieler = QuizmasterAuswaehlen();

                // Anzahl Spieler festlegen
                Debug.Log("Auf Server: Quizmaster ist Spieler Nr" + (aktuellerQuizmasterSpieler + 1) + " Anzahl Spieler =" + GameManager.MeineInstanz.GetSpielerListe().Count);
                // The quizmaster is sent two seconds later through Invoke, which finds the method
                // by its string name. Renaming QuizmasterAnMirrorPlayerWeitergeben therefore
                // breaks the call without any compile error.
                Debug.Log("NetworkClient.isConnecting=" + Mirror.NetworkClient.isConnecting);
                //an den MirrorPlayer weiterleiten
                Invoke("QuizmasterAnMirrorPlayerWeitergeben", 2f);
            }
        }

       
    }

    private void QuizmasterAnMirrorPlayerWeitergeben()
    {
        Debug.Log("auf Server in QuizmasterAnMirrorPlayerWeitergeben");
        // Passes the chosen quizmaster number to this player's MirrorPlayer command. It is reached
        // after two seconds from the scene-load handler and after one second from the new-round
        // button.
        meinMirrorPlayerGO.GetComponent<MirrorPlayer>().CMDInfoQuizmasterVerteilen(aktuellerQuizmasterSpieler);
    }

    // wird vom MirrorPlayer aufgerufen
    public void QuizmasterInfoVomServerEmpfangen(int quizmasterNr)
    {
        Debug.Log("Der Quizmaster ist Spieler mit der Nr:" + (quizmasterNr + 1));

        // The number is stored before GalgenSpielINIT, which reads it to decide whether this
        // client is the quizmaster.
        aktuellerQuizmasterSpieler = quizmasterNr;

        GalgenSpielINIT();
    }


    private int QuizmasterAuswaehlen()
    {
        // Random.Range with int bounds excludes the upper bound. With 3 players the result is 0, 1
        // or 2, each a valid index into the player list.
        Debug.Log("in QuizmasterAuswaehlen anzahl spieler=" + GameManager.MeineInstanz.GetSpielerListe().Count);

        //Wählt Zufallszahl aus: Nr des Spielers der diese Runde das Wort enthält.
        int quizmasterNr = UnityEngine.Random.Range(0, GameManager.MeineInstanz.GetSpielerListe().Count);

        return quizmasterNr;
    }



    private void INITPunkte()
    {
        Debug.Log("InitialisierungAufAllenClienten");
        //Wir alle Punkte auf null gesetzt... egal von welchem Spieler aus, weil es nicht redundant ist.
        foreach (TMPro.TextMeshProUGUI punkteEintrag in punkteSpielerAnsichtListe)
        {
            punkteEintrag.gameObject.SetActive(false);// Sicherheitshalber auf deaktiviert gesetzt.
        }

 
     

        // Auf alle aktiven SPieler die aktive Ansicht eingestellen.
        for (int i = 0; i < GameManager.MeineInstanz.GetSpielerListe().Count; i++)
        {
            // Each active player gets their label shown with a starting text of 0 points; labels
            // past the player count stay hidden.
            punkteSpielerAnsichtListe[i].gameObject.SetActive(true);
            punkteSpielerAnsichtListe[i].text = GameManager.MeineInstanz.GetSpielerListe()[i].spielerName + ": 0 Punkte";
        }
    }

    private void GalgenSpielINIT()
    {
        Debug.Log("GalgenSpielINIT");

        // Reading the quizmaster's entry here requires aktuellerQuizmasterSpieler to be a valid
        // index into the player list.
        Debug.Log("Anzahl Spieler (muss mindestens 1 sein)="+ GameManager.MeineInstanz.GetSpielerListe().Count +" aktuellerQuizmasterSpieler="+ aktuellerQuizmasterSpieler + GameManager.MeineInstanz.GetSpielerListe()[aktuellerQuizmasterSpieler].spielerName);

        // Runde ist noch nicht zu Ende
        rundeZuEnde = false;

        // Ausgangsbasis festlegen: Tastatur auf inaktiv, Wortreihe ausgeblendet, Galgen ausgeblendet
        tastaturPanel.SetActive(true);
        // Keys disabled during the previous round are made pressable again, row by row. Find looks
        // up each row by its child name, Reihe1 or Reihe2.
        foreach (Transform reihe1Tb in tastaturPanel.transform.Find("Reihe1")) //Loop alle Buchstaben auf reihe 1
        {
            reihe1Tb.GetComponent<Button>().interactable = true;
        }

        foreach (Transform reihe2Tb in tastaturPanel.transform.Find("Reihe2")) //Loop alle Buchstaben auf reihe 2
        {
            reihe2Tb.GetComponent<Button>().interactable = true;
        }
        // The keyboard stays hidden until RatenVorbereiten or RatenStarten shows it again.
        tastaturPanel.SetActive(false);

        galgen.SetActive(false);
        wortPanel.SetActive(false);
        hinweisPanel.SetActive(false);
       

        // The quizmaster is whichever client owns the player object at the quizmaster index. Only
        // that client gets the word input and the start button.
        if (GameManager.MeineInstanz.GetSpielerListe()[aktuellerQuizmasterSpieler].mirrorPlayerGO.GetComponent<Mirror.NetworkIdentity>().isLocalPlayer)
        {
            Debug.Log("Ich bin der Quizmaster");

            // Panel = einabe --> Wort Eingabe eines Worts eine Buchstabenauswahl aktivieren um ein Wort bedingt durch aktuellen Schwierigkeitsgrad zu finden 
            eingabePanel.SetActive(true);
            eingabePanel.transform.Find("BTNGalgenSpielStarten").gameObject.SetActive(true);
            // Clears last round's word so that the quizmaster starts from an empty field.
            eingabePanel.transform.Find("EingabefeldDesSuchworts").GetComponent <TMPro.TMP_InputField> ().text = "";

            // Hinweisebene
            hinweisText.gameObject.SetActive(true);
            hinweisText.text = "Du bist in dieser Runde der Quizmaster";
        }
        else
        {
            Debug.Log("Ich werde raten");
            eingabePanel.SetActive(false);
            // Guessers get neither the input panel nor the start button; they only see the waiting
            // hint.
            galgenSpielStartenBTN.gameObject.SetActive(false);

            // Hinweisebene
            hinweisText.gameObject.SetActive(true);
            hinweisText.text = "Warten auf den Quizmaster...";
        }

        // The counter and gallows parts are reset here, so each round starts with no parts shown
        // and ten misses available.
        galgenZaehler = 0;

        gewonnenVerlorenPanel.SetActive(false);
        foreach (GameObject maennchen in galgenMaennchenListe)
        {
            maennchen.SetActive(false); //Galgen resetten
        }

    }

    public void GalgenSpielStarten()
    {
        spielStartenBTNSound.Play();

        // The text is used as typed. A space becomes a gap tile in RatebuchstabenDarstellen rather
        // than being trimmed.
        string ratewort = eingabePanel.transform.Find("EingabefeldDesSuchworts").GetComponent<TMPro.TMP_InputField>().text; //Caution auch leerzeichen sind enthalten/ sonst alle trimmen.
    
        Debug.Log("ratewort=" + ratewort);
        Debug.Log(" MeinNetzwerkManager.MeineInstanz.networkAddress="+MeinNetzwerkManager.MeineInstanz.networkAddress);

        eingabePanel.SetActive(false);
        // The word goes out through this player's MirrorPlayer. RatenVorbereiten is the method
        // that takes a word and builds the tiles from it.
        meinMirrorPlayerGO.GetComponent<MirrorPlayer>().RatewortAnAlleSenden(ratewort);
       
    }

    public void RatenVorbereiten(string wort)
    {
        // Stores the word for the letter checks in GedrueckterBuchstabeVonServerErhalten, then
        // builds one tile per character and shows the keyboard.
        rateWort = wort;
        Debug.Log("Raten vorbereiten ratewort=" + wort +"wort.Length=" +wort.Length);

        RatebuchstabenDarstellen(wort);
        tastaturPanel.SetActive(true);
    }

    public int GetNummerDesNaechstenSpielers()
    {
        // Advances the 1-based position and wraps past the end. With two guessers, successive
        // calls give positions 1, 2, 1, 2 and return the entry at position minus one.
        aktuellerRateSpielerIndex = aktuellerRateSpielerIndex + 1;
        if (aktuellerRateSpielerIndex > spielerReihenfolgeListe.Count)
        {
            aktuellerRateSpielerIndex = 1;
        }
        return spielerReihenfolgeListe[aktuellerRateSpielerIndex - 1];
    }

    private void RatebuchstabenDarstellen(string wort)//Methode darstellen des Fragewortes
    {
        wortPanel.SetActive(true);
        wortPanelReihe.SetActive(true);

        //Nur UmBasis legen -> Alle Objekte unter diesem löschen.
        foreach (Transform btnTransform in wortPanelReihe.transform)
        {
            // Clears the previous word's tiles. Destroy only takes effect at the end of the frame,
            // so looping over the children while destroying them does not skip any.
            Destroy(btnTransform.gameObject);
        }
       
        for (int i = 0; i < wort.Length; i++)
        {

            // A space gets a gap tile and any other character a letter tile, so tile i lines up
            // with character i. For example, "AB C" gives letter, letter, gap, letter.
            if (wort.Substring(i, 1) == " ")
            {
                GameObject btn = Instantiate<GameObject>(PrefabSuchBuchstabenLEERBTN);
                btn.transform.SetParent(wortPanelReihe.transform);
            }
            else
            {
                GameObject btn = Instantiate<GameObject>(PrefabSuchBuchstabenBTN);
                btn.transform.SetParent(wortPanelReihe.transform);
            }
        }
    }

    public void SpielerreihenfolgeFestlegen()
    {
        //muss auf dem server passieren
        Debug.Log("SpielerreihenfolgeFestlegen"+ spielerReihenfolgeListe.Count());
        // Rebuilds the guessing order from scratch from every player index except the
        // quizmaster's. For example, players 0 to 3 with quizmaster 1 give 0, 2, 3.
        spielerReihenfolgeListe.Clear();

        // Nr des aktuellen Quizmasters raus/ sonst können alle gleichzeitig teilnehmen

        //auf dem Server wird entsprechend die Folge der Spieler bestimmt
        for (var i = 0; i < GameManager.MeineInstanz.GetSpielerListe().Count; i++)
        {
            if (i != aktuellerQuizmasterSpieler)
                spielerReihenfolgeListe.Add(i); 
        }


        Debug.Log("SpielerreihenfolgeFestlegen danach spielerReihenfolgeListeAnzahl=" + spielerReihenfolgeListe.Count());
        // "fisher-yates shuffle" durchmischen
        if (spielerReihenfolgeListe.Count>1)
        {
            Debug.Log("Es gibt mehr als einen ratenden Spieler, deshalb jetzt sortieren");
            List<int> zwischenListe = new List<int>();

            //speichert die Reihenfolge in der die Spieler spielen
            foreach (int spielerNr in spielerReihenfolgeListe)
            {
               
                zwischenListe.Add(spielerNr);
            }
            Debug.Log("SpielerreihenfolgeFestlegen dazwischen spielerReihenfolgeListeAnzahl=" + spielerReihenfolgeListe.Count() + "zwischenliste=" + zwischenListe.Count());


            spielerReihenfolgeListe.Clear();
            
            // The pass count is taken before the loop because zwischenListe shrinks by one each
            // pass. Each pass draws a random remaining entry and moves it to the result. For
            // example, from 0, 2, 3, drawing index 1 takes 2 and leaves 0, 3.
            int schleifenzaehler = zwischenListe.Count;
            Debug.Log("schleifenzaehler=" + schleifenzaehler);
            for (int i = 0; i < schleifenzaehler; i++)
            {
                // The draw only ranges over the entries still left, so each player lands in the
                // order exactly once.
                int zufallszahlAusZwischenListe = UnityEngine.Random.Range(0, zwischenListe.Count);
                spielerReihenfolgeListe.Add(zwischenListe[zufallszahlAusZwischenListe]); //bei der Zufallszahl handelt es sich  nicht den Index in der SpielerListe

                Debug.Log("vor remove spielerReihenfolgeListe=" + spielerReihenfolgeListe.Count() + "zwischenliste=" + zwischenListe.Count());
                //in der nächsten Runde wird der Wert aus der Zwischenliste entfernt
                zwischenListe.RemoveAt(zufallszahlAusZwischenListe);
                
            }
            Debug.Log("SpielerreihenfolgeFestlegen ENDE spielerReihenfolgeListeAnzahl=" + spielerReihenfolgeListe.Count());
        }
    }

    public void RatenStarten()
    {
        // Hides the quizmaster's prompt, word input and start button and shows the keyboard.
        // Guessers also get the hint panel.
        Debug.Log("RatenStarten");

        // Hinweis, dass der Quizmaster das Wort eingeben sollte entfernen für das Ratespiel der anderen SPieler
        hinweisText.gameObject.SetActive(false);
        eingabePanel.SetActive(false);
        xPanel.SetActive(false);
        galgenSpielStartenBTN.gameObject.SetActive(false);

        if (!(GameManager.MeineInstanz.GetSpielerListe()[aktuellerQuizmasterSpieler].mirrorPlayerGO.GetComponent<Mirror.NetworkIdentity>().isLocalPlayer))  
        {
            //Der Ratende
            Debug.Log("ich bin ein ratender");
            tastaturPanel.SetActive(true);
            hinweisPanel.SetActive(true);
        }
        else
        {
            //Der Quizmaster
            Debug.Log("ich bin Quizmaster");
            tastaturPanel.SetActive(true);

        }
       
    }

    public void IchBinGeradeNichtDran()
    {
        // Shows the not-your-turn panel in place of the hint panel.
        hinweisPanel.SetActive(false);
        xPanel.SetActive(true);
    }

    //Wird getätigt wenn ein Buchstabe gedrückt wird BTN (OnClick)
    public void BTNBuchstabenGedrueckt(int buchstabeNr)
    {
        Debug.Log("Der folgende Buchstabe wurde gedrückt nr:" + buchstabeNr);

        //der Quizmaster darf keinerlei Buchstaben drücken.
        if (!(GameManager.MeineInstanz.GetSpielerListe()[aktuellerQuizmasterSpieler].mirrorPlayerGO.GetComponent<Mirror.NetworkIdentity>().isLocalPlayer))
        {
            // A guesser's press is not applied locally but sent through the MirrorPlayer command.
            // The letter only takes effect when GedrueckterBuchstabeVonServerErhalten runs.
            meinMirrorPlayerGO.GetComponent<MirrorPlayer>().CMDGedrueckterBuchstabeAnAlleSenden(buchstabeNr);
        }
        else
            Debug.Log("Quizmaster kann nicht Buchstaben drücken");
    }

    public void GedrueckterBuchstabeVonServerErhalten(int buchstabenNr)
    {
        // The key is found across the whole scene by its object name. Keyboard buttons must
        // therefore be named BuchstabenBTN (n) with the same n their OnClick passes, and the key's
        // label is the letter that is matched.
        GameObject buchstabenGO = GameObject.Find("BuchstabenBTN (" + buchstabenNr + ")");
        // Disabling the key stops that letter from being chosen again this round.
        buchstabenGO.GetComponent<Button>().interactable = false;
        string buchstabe = buchstabenGO.transform.Find("Text (TMP)").GetComponent<TMPro.TextMeshProUGUI>().text;
        Debug.Log("Jetzt sollte ein Buchstabe überall rot geworden sein: " + buchstabe);

        int anzahltreffer = 0;

 
        List<Transform> buchstabenAnzeigeTransformsListe = new List<Transform>(); // Leere Felder nehmen doch Platz im Array ein
        // Collects the word tiles in child order, gap tiles included, so list index i matches
        // character i of rateWort.
        foreach (Transform buchstabeTransform in wortPanelReihe.transform) //Loop alle Buchstaben im Wort
        {
            buchstabenAnzeigeTransformsListe.Add(buchstabeTransform);
        }

        Debug.Log("Anzahl Buchstaben zum Raten buchstabenAnzeigeTransformsListe.count=" + buchstabenAnzeigeTransformsListe.Count() + " rateWort.Length="+rateWort.Length);
        for (int i = 0; i < rateWort.Length; i++)
        {
            
            Debug.Log("rateWort.Substring(i, 1)" + rateWort.Substring(i, 1).ToUpper() + "--- buchstabe=" +buchstabe);
            // For example, with rateWort "Haus" and key label "A", index 1 upper-cases to "A".
            // Tile 1 then shows "A" and anzahltreffer becomes 1.
            if (rateWort.Substring(i, 1).ToUpper() == buchstabe) //Funktioniert nur wenn Fragewort eine Majuskel hat
            {
                Debug.Log("gewählter Buchstabe im Wort vorhanden: " + buchstabe);
                anzahltreffer++;
                buchstabenAnzeigeTransformsListe[i].Find("Text (TMP)").GetComponent<TMPro.TextMeshProUGUI>().text = buchstabe.ToUpper();
            }
        }

        // No hit means the letter is not in the word.
        if (anzahltreffer == 0)
        {
            buchstabeFalschSound.Play();
        }
        else
        {
            buchstabeRichtigSound.Play();
        }  

        bool nochBuchstabenOffen = false;
        foreach (var buchstabeTransform in buchstabenAnzeigeTransformsListe)
        {
            Debug.Log("test buchstabeTransform="+ buchstabeTransform.name);

            // Gap tiles are recognised by LEER in their object name. The gap prefab's name must
            // contain it, since each instance keeps the prefab name with (Clone) appended. Gap
            // tiles never count as open.
            if (!buchstabeTransform.name.Contains("LEER"))
            {
                Debug.Log("test " + buchstabeTransform.Find("Text (TMP)").name);
                // True while any non-space tile is still empty, meaning letters remain.
                if (buchstabeTransform.Find("Text (TMP)").GetComponent<TMPro.TextMeshProUGUI>().text == "") //Sollte der gesamt Buchstabe noch nicht in hinweisRate vorhanden sein!
                {
                    nochBuchstabenOffen = true;
                    break;
                }
            }
        }

        // A hit either keeps the round going or, when no letter tile is left empty, ends it as a
        // win for the guessers. A miss adds a gallows part.
        if (anzahltreffer > 0 )
        {
           
            Debug.Log("Es wurde(n) " + anzahltreffer + " Buchstaben gefunden");
           
            if (nochBuchstabenOffen)
            {
                Debug.Log("Der nächste Ratespieler ist dran");
            }
            else
            {
                Debug.Log("Die Ratespieler haben gewonnen");
                rundeZuEnde = true;
                SpielGewonnenBeimRaten();
                return;
            }
        }
        else
        {
            Debug.Log("Buchstabe nicht enthalten");
            // Misses one to nine show parts 0 to 8. The tenth miss finds galgenZaehler at 9, shows
            // part 9 and ends the round as a loss.
            if (galgenZaehler < 9)
            { 
                GalgenMaennchenDarstellen();
            }
            else
            {
                Debug.Log("Die Ratespieler haben verloren");
                GalgenMaennchenDarstellen();
                rundeZuEnde = true;
                SpielVerlorenBeimRaten();
                return;
            }
        }
    }

    private void SpielGewonnenBeimRaten()
    {
        // The guessers' win is shown as a loss on the quizmaster's client and as a win everywhere
        // else.
        gewonnenVerlorenPanel.SetActive(true);

        //Raten auf dem Quizmasterclient
        if(GameManager.MeineInstanz.GetSpielerListe()[aktuellerQuizmasterSpieler].mirrorPlayerGO.GetComponent<Mirror.NetworkIdentity>().isLocalPlayer)
        {
            
            gewonnenVerlorenPanel.transform.Find("GewonnenVerlorenInfo").GetComponent<TMPro.TMP_InputField>().text = "Du hast verloren!";
            spielVerlorenSound.Play();
        }
        else //Raten auf den anderen Clients. 
        {
            gewonnenVerlorenPanel.transform.Find("GewonnenVerlorenInfo").GetComponent<TMPro.TMP_InputField>().text = "Du hast gewonnen!";
            spielGewonnenSound.Play();
        }

        // The new-round button is hidden for everyone, then shown again only on the server's
        // client.
        gewonnenVerlorenPanel.transform.Find("GewonnenVerlorenInfoBTN").gameObject.SetActive(false);

        hinweisPanel.SetActive(false);

        if (GameManager.MeineInstanz.GetMeinMirrorPlayerGO().GetComponent<Mirror.NetworkIdentity>().isServer)
        {
            RundeZuEndeAufServer();
        }
    }
    private void SpielVerlorenBeimRaten()
    {
        gewonnenVerlorenPanel.SetActive(true);

        if ((GameManager.MeineInstanz.GetSpielerListe()[aktuellerQuizmasterSpieler].mirrorPlayerGO.GetComponent<Mirror.NetworkIdentity>().isLocalPlayer))
        {
            //Ausgabe auf Quizmaster
            gewonnenVerlorenPanel.transform.Find("GewonnenVerlorenInfo").GetComponent<TMPro.TMP_InputField>().text = "Du hast gewonnen!";
            spielGewonnenSound.Play();
        }
        else
        {
            //Ausgabe auf Rätern
            gewonnenVerlorenPanel.transform.Find("GewonnenVerlorenInfo").GetComponent<TMPro.TMP_InputField>().text = "Du hast verloren! Das Wort lautete:";
            // Guessers are shown the solution, upper-cased, in the input field, with its start
            // button hidden so they cannot send it.
            eingabePanel.SetActive(true);
            eingabePanel.transform.Find("EingabefeldDesSuchworts").GetComponent<TMPro.TMP_InputField>().text = rateWort.ToUpper();
            eingabePanel.transform.Find("BTNGalgenSpielStarten").gameObject.SetActive(false);

            spielVerlorenSound.Play();
        }

        gewonnenVerlorenPanel.transform.Find("GewonnenVerlorenInfoBTN").gameObject.SetActive(false);

        hinweisPanel.SetActive(false);

        if (GameManager.MeineInstanz.GetMeinMirrorPlayerGO().GetComponent<Mirror.NetworkIdentity>().isServer)
        {
            RundeZuEndeAufServer();
        }
    }

    private void RundeZuEndeAufServer()
    {  //Der Quizmaster kann starten , wenn er möchte ( setzt neuen QuizMaster und aktualisiert evtl. Punktestand )
        // Only the server's client gets the button that starts the next round through
        // GewonnenVerlorenInfoBTNGedrueckt.
        gewonnenVerlorenPanel.transform.Find("GewonnenVerlorenInfoBTN").gameObject.SetActive(true);
    }

    public void GewonnenVerlorenInfoBTNGedrueckt()
    {
        Debug.Log("neue Runde starten");
        // Picks a new quizmaster at random, which can be the same player again, and sends the
        // number after one second, the same way as at scene load.
        gewonnenVerlorenPanel.transform.Find("GewonnenVerlorenInfoBTN").gameObject.SetActive(false);

        // Neuen Quizmaster auswählen
        aktuellerQuizmasterSpieler = QuizmasterAuswaehlen();

        // an die Spieler verteilen
        Invoke("QuizmasterAnMirrorPlayerWeitergeben", 1f);
    }

    private void GalgenMaennchenDarstellen()
    {
        galgen.SetActive(true);
        // Shows the part at galgenZaehler and then counts it, so the counter always equals the
        // number of parts shown.
        galgenMaennchenListe[galgenZaehler].SetActive(true);
        galgenZaehler++;
    }
}
