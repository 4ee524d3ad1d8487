/*
 * Holds per-process game state for a networked Unity game: how this process joined (host or
 * client, LAN or Steam), whether a round runs, the local and host player objects, a player roster
 * and a 1-based cursor over the selectable sub-games. Awake makes the first instance the static
 * MeineInstanz and keeps it across scene loads, so later scenes read the same roster and
 * selection. The roster is filled by AddNeuerSpieler or SetNeueListe, emptied by
 * SpielerListeInitialisieren and shrunk by SpielerIstGegangen, each updating the inspector
 * counter. Network code calls NetzwerkManagerHatEineVerbindung to notify subscribers of
 * OnEineNetzwerkverbindungSteht.
 */
using Mirror;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set through SetMeineSpielArt and read back through GetMeineSpielArt; nothing in this class
    /// branches on its value.
    /// </summary>
    public enum SpielArt
    {     
     nichtFestgelegt ,
     steamHost, 
     steamClient,     
     lanHost,     
     lanClient
    }

    public enum Spielauswahl
    { 
     Galgenspiel, 
     Landschaft,
     GeisterVilla
    }



    /// <summary>
    /// Starts as nichtFestgelegt, the first enum value, unless the inspector or SetMeineSpielArt
    /// changes it.
    /// </summary>
    [SerializeField] private SpielArt meineSpielArt;
        
    [SerializeField] private  bool istSpielGestartet;
    [SerializeField] private GameObject serverMirrorPlayer;
    [SerializeField] private GameObject meinMirrorPlayerGO;
    
    [SerializeField]
    private List<Spieler> spielerliste = new();
    // zum abdatetierung im Inspector:
    [SerializeField]
    private int anzahlSpielerInSpielerListe;

    // steuern:
    private int aktuelleSpielauswahl = 1;
    /// <summary>
    /// Filled only in Start; the cursor aktuelleSpielauswahl counts from 1, so entry k sits at
    /// index k-1.
    /// </summary>
    private List<Spielauswahl> spieleAuswahlListe= new();
    
    public static GameManager MeineInstanz { get;  private set; }
    public event EventHandler OnEineNetzwerkverbindungSteht;
    private List<GameObject> spawnPunkteListe = new();
    private GameObject hauptCamera;

    /// <summary>
    /// A second GameManager destroys its own GameObject and returns before touching MeineInstanz,
    /// so the first instance and its roster survive.
    /// </summary>
    public void Awake()
    {
        Debug.Log("GameManager Awake");
        if (MeineInstanz != null)
        {
            Debug.LogError("Es ist mehr als ein GameManager vorhanden" + transform + "-" + MeineInstanz);
            Destroy(gameObject);
            return;
        }
       
        MeineInstanz = this;

        // Without this the roster and sub-game selection would be dropped on every scene change.
        DontDestroyOnLoad(gameObject);
    }
 
       
    private void Start()
    {
        // The sub-game list is rebuilt only when the active scene is LogInMenue; clearing first
        // keeps the three entries from being added twice.
        if  (SceneManager.GetActiveScene().name == "LogInMenue")
        {
            // erst mal alle spielauswahlen rauslöschen
            spieleAuswahlListe.Clear();
          

            //neue spielauswahlen hinzufügen
            spieleAuswahlListe.Add(Spielauswahl.Galgenspiel);
            spieleAuswahlListe.Add(Spielauswahl.Landschaft);
            spieleAuswahlListe.Add(Spielauswahl.GeisterVilla);
            
        }
      

        Debug.Log("GameManager Start");
    }

    public void SetMeinMirrorPlayerGO(GameObject _mirrorPlayerGO)
    {
        meinMirrorPlayerGO = _mirrorPlayerGO;
    }


    public GameObject GetMeinMirrorPlayerGO()
    {
        return meinMirrorPlayerGO;
    }


    public void SetAktuelleSpielauswahl(int meineSpielauswahl)
    {
        aktuelleSpielauswahl= meineSpielauswahl;
    }

    public int GetAktuelleSpielauswahl()
    {
        return aktuelleSpielauswahl;
    }
  
    /// <summary>
    /// nummer is 1-based like the cursor: with three entries, 3 gives the third name and 4 gives
    /// null.
    /// </summary>
    public string GetUnterSpielAusListe(int nummer)
    {
        if (nummer > spieleAuswahlListe.Count)
        {            
           return null;
        }
        return spieleAuswahlListe[nummer - 1].ToString(); 
    }

    /// <summary>
    /// Steps the cursor cyclically, -1 backwards and any other value forwards. With three entries,
    /// forward from 3 wraps to 1 and back from 1 wraps to 3; with fewer than two entries nothing
    /// changes.
    /// </summary>
    public void SetUnterSpiel(int plusOderMinusEins)
    {
        Debug.Log("spieleAuswahlListe.Count"+ spieleAuswahlListe.Count);
        if (spieleAuswahlListe.Count<2)
        {
            return;
        }

        if (plusOderMinusEins== -1)
        {
            //checke ob eins abziehen möglich
            if (aktuelleSpielauswahl> 1)
            {
                Debug.Log("aktuelleSpielauswahl>1");
                // minus eins
               aktuelleSpielauswahl--;



            }
            else
            {
                //von eins ausgehen
                aktuelleSpielauswahl = spieleAuswahlListe.Count;
                Debug.Log("nicht aktuelleSpielauswahl>1");
            }

        }
        else
        {
            //prüfe ob hinzufügen möglich
            if (aktuelleSpielauswahl < spieleAuswahlListe.Count)
            {
                aktuelleSpielauswahl++;
                Debug.Log("aktuelleSpielauswahl< spieleAuswahlListe.Count");
            }
            else
            {
                aktuelleSpielauswahl = 1;
                Debug.Log("nicht aktuelleSpielauswahl< spieleAuswahlListe.Count");
            }

        }
        Debug.Log("in SetUnterSpiel plusOderMinusEins=" + plusOderMinusEins + "neue aktuelleSpielauswahl=" + aktuelleSpielauswahl);
    }

    public List<Spielauswahl> GetSpieleAuswahlListe()
    {
        return spieleAuswahlListe;
    }

    /// <summary>
    /// Rebuilds the list from the direct children of the scene object named SpawnPunkte; that
    /// object must exist because its transform is read at once.
    /// </summary>
    private void SpawnPunkteINIT() 
    {        
        GameObject spawnPunkteOrdner= GameObject.Find("SpawnPunkte");
        Debug.Log("spawnPunkteOrdner="+ spawnPunkteOrdner.transform.name);

        spawnPunkteListe.Clear();
        foreach (Transform meinKind in spawnPunkteOrdner.transform)
        {
            spawnPunkteListe.Add(meinKind.gameObject);
        }
        if (spawnPunkteListe.Count==0)
        {
            Debug.Log("FEHLER: Keine Spawnpunkte gefunden");
        }
    }


    /// <summary>
    /// Rescans on every call, so points of the currently loaded scene are used; the int overload of
    /// Random.Range excludes the upper bound, so the index runs from 0 to Count-1.
    /// </summary>
    public GameObject GetSpawnPunkt() 
    {
        // erst alle Punkte sammeln
        SpawnPunkteINIT();

        int zufallsZahl = UnityEngine.Random.Range(0, spawnPunkteListe.Count);

        // gibt anderen Spawnpunkt zurück
        Debug.Log("zufallszahl="+zufallsZahl+"Anzahl spawnpunkte="+spawnPunkteListe.Count);
        return spawnPunkteListe[zufallsZahl];
    }

    public SpielArt GetMeineSpielArt() 
    {
        return meineSpielArt;
    }

    public void SetMeineSpielArt(SpielArt mArt)
    { 
        meineSpielArt= mArt;
    }

    public bool GetIstSpielGestartet()
    {
        return istSpielGestartet;
    }

    public GameObject GetServerMirrorPlayer()
    {
        return serverMirrorPlayer;
    }
    public void SetServerMirrorPlayer(GameObject serverPlayer)
    {
        serverMirrorPlayer = serverPlayer;
    }

    public void SetIstSpielGestartet(bool wert)
    {
        istSpielGestartet = wert;
    }

    /// <summary>
    /// The null-conditional call raises the event only when at least one handler is subscribed.
    /// </summary>
    public void NetzwerkManagerHatEineVerbindung()
    {
        Debug.Log("in gamemanager Netzwerkverbindungistda");
        // an all schicken, die es intressiert, dass die Netzwerkverbindung jetzt steht 
        OnEineNetzwerkverbindungSteht?.Invoke(this, EventArgs.Empty);        
    }
    
    public List<Spieler> GetSpielerListe()
    {        
        return spielerliste;
    }

    /// <summary>
    /// Expects 0 &lt;= index &lt; roster count; an index at or above the count is logged before the
    /// list indexer is reached.
    /// </summary>
    public Spieler GetSpielerAnhandIndex(int index)
    {
        if (index >= spielerliste.Count)
        {
            Debug.Log("Fehler: Index="+index);
        }        
        return spielerliste[index];
    }

    /// <summary>
    /// Matches on the player GameObject with Unity's equality and returns the first matching name,
    /// or null when no entry holds that object.
    /// </summary>
    public string GetSpielerName(GameObject _mirrorPlayerGO)
    {       
        foreach (Spieler einzelnerSpieler in spielerliste)
        {
            if (einzelnerSpieler.mirrorPlayerGO == _mirrorPlayerGO && spielerliste.Contains(einzelnerSpieler))
            {
                return einzelnerSpieler.spielerName;
            }

        }

        return null;
    }
    
    public void SpielerListeInitialisieren()
    {
        spielerliste.Clear();
        anzahlSpielerInSpielerListe = spielerliste.Count;
    }

    /// <summary>
    /// An entry flagged isServer also becomes the host reference returned by GetServerMirrorPlayer;
    /// adding the same object twice creates two entries.
    /// </summary>
    public void AddNeuerSpieler(GameObject _mirrorPlayerGO, string _spielerName, bool _isServer)
    {
        Debug.Log("AddNeuerSpieler _mirrorPlayerGO="+ _mirrorPlayerGO.name);
        Spieler eineneuerSpieler = new Spieler();
                
        eineneuerSpieler.mirrorPlayerGO = _mirrorPlayerGO;
        eineneuerSpieler.spielerName = _spielerName;
        eineneuerSpieler.isServer = _isServer;
        if (eineneuerSpieler.isServer)
        {
            serverMirrorPlayer = eineneuerSpieler.mirrorPlayerGO;
        }
        
        spielerliste.Add(eineneuerSpieler);
        Debug.Log("AddNeuerSpieler Anzahl Spielerliste=" + spielerliste.Count);
        Debug.Log("in GetSpielerListe: erster Spieler in Liste=" + spielerliste[0].mirrorPlayerGO.name);        
        anzahlSpielerInSpielerListe = spielerliste.Count;
    }

    public void SpielerIstGegangen(GameObject _mirrorPlayerGO)
    {        
        Debug.Log("in gamemanager einen spieler rausnehmen:" + _mirrorPlayerGO.name);
        foreach (Spieler einzelnerSpieler in spielerliste)
        {
            if (einzelnerSpieler.mirrorPlayerGO == _mirrorPlayerGO && spielerliste.Contains(einzelnerSpieler))
            {
                // Remove on this struct list drops the first entry equal in all three fields.
                spielerliste.Remove(einzelnerSpieler);
                // Leaving the loop right after Remove matters: continuing a foreach over a List
                // after changing it throws InvalidOperationException.
                break;
            }
        }
        Debug.Log("weiter nach schleife");        
        anzahlSpielerInSpielerListe = spielerliste.Count;
        // The host reference is cleared only when the host's own player leaves.
        if (serverMirrorPlayer == _mirrorPlayerGO) serverMirrorPlayer = null;
        Debug.Log("weiter nach schleife2");
    }

    /// <summary>
    /// Stores the caller's list object itself, so later changes through either reference act on the
    /// same list.
    /// </summary>
    public void SetNeueListe(List<Spieler> _spielerListe) 
    {
        spielerliste = _spielerListe;
        Debug.Log("erster Spieler in Liste=" + spielerliste[0].mirrorPlayerGO.name);        
        anzahlSpielerInSpielerListe = spielerliste.Count;
    }

    /// <summary>
    /// Serializable lets Unity show the roster in the inspector.
    /// </summary>
    [Serializable]
    public struct Spieler
    {
        public GameObject mirrorPlayerGO;
        public string spielerName;  
        public bool isServer;
    }
    
   

}
