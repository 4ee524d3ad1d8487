/*
 * Runs the lobby screen for host and guests over Steam or LAN. Each time the panel is shown it
 * rebuilds its buttons and lists from GameManager's SpielArt. Player rows, friend rows and the
 * level picture are drawn from data held by GameManager and MeinSteam. The host steps the level
 * choice with the arrow buttons and writes it to its MirrorPlayer. LevelBildAktualisieren turns a
 * level number into a picture. The start button hands the chosen level name to the server's
 * MirrorPlayer. The back button shuts the network down according to the current role and resets
 * the menu.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Steamworks;
using Mirror;
using UnityEngine.UI;

public class LobbyPanel : NetworkBehaviour
{
    /// <summary>
    /// Indexed by level number minus one, so entry 0 shows level 1.
    /// </summary>
    [SerializeField] private List<Sprite> levelBilderListe = new List<Sprite>();
    [SerializeField] private GameObject ansichtSteamfreunde;
    [SerializeField] private GameObject ansichtOffeneSpiele;
    [SerializeField] private GameObject ansichtSteamFreunde;
    [SerializeField] private GameObject ContentSpielerInDerLobby;
    [SerializeField] private GameObject prefabSpielerzeile;
    [SerializeField] private GameObject contentSteamfreunde; 
    [SerializeField] private GameObject btnStart; 
    [SerializeField] private GameObject btnNachLinks; 
    [SerializeField] private GameObject btnNachRechts;   
    public bool bereitsRaus = false;
    [SerializeField] private Image spielAuswahlImage;


    /// <summary>
    /// Subscribed in Awake, not OnEnable, so the handler stays attached while the panel is hidden;
    /// it is removed only in OnDestroy.
    /// </summary>
    void Awake()
    {
        GameManager.MeineInstanz.OnEineNetzwerkverbindungSteht += GameManager_OnEineNetzwerkverbindungSteht;       
    }
    /// <summary>
    /// Runs on every show, so a change of SpielArt between visits is picked up.
    /// </summary>
    void OnEnable()
    {
        LobbyPanelINIT();        
    }
    #region -----------------Initialisierung die beim Panel-Einblenden ausgeführt werden--------------------
    private void LobbyPanelINIT()  
    {
        // A menu reset still pending from leaving the last lobby must not close this one.
        UISteuerung.MeineInstanz.CancelInvoke("UIInitialisieren");
        ansichtSteamfreunde.SetActive(false);
        Debug.Log("in LobbyPanel UISteuerung.MeineInstanz.GetBinIchDerServer()="+ UISteuerung.MeineInstanz.GetBinIchDerServer().ToString() + 
        "GameManager.MeineInstanz.GetMeineSpielArt()=" +GameManager.MeineInstanz.GetMeineSpielArt().ToString());
        // Start and arrow buttons are hidden first; only the two host cases turn them back on, so
        // a client or an unset SpielArt gets none of them.
        btnStart.SetActive(false);
        btnNachLinks.SetActive(false);
        btnNachRechts.SetActive(false);
        switch (GameManager.MeineInstanz.GetMeineSpielArt())
        {
            case GameManager.SpielArt.steamHost:
                btnStart.SetActive(true);
                ansichtOffeneSpiele.SetActive(false);   // für Client
                ansichtSteamfreunde.SetActive(true);    // der Host-Spieler darf Steamfreunde einladen
                btnNachLinks.SetActive(true);
                btnNachRechts.SetActive(true);
                SteamFreundeAnzeigen();
                Debug.Log("Switch steamHOST");
                break;
            case GameManager.SpielArt.steamClient:
                ansichtOffeneSpiele.SetActive(true);
                UISteuerung.MeineInstanz.SetHinweisText("Bitte wähle eine SteamLobby.");
                break;
            case GameManager.SpielArt.lanHost:
                btnStart.SetActive(true);
                ansichtOffeneSpiele.SetActive(false);
                btnNachLinks.SetActive(true);
                btnNachRechts.SetActive(true);
                Debug.Log("Switch lanHOST");
                break;
            // A LAN guest gets neither the open-games list nor host buttons, only the player list.
            case GameManager.SpielArt.lanClient:
                ansichtOffeneSpiele.SetActive(false);
                break;
            case GameManager.SpielArt.nichtFestgelegt:
                break;
            default:
                break;
        }

        // The player list starts empty on every show and is filled only when
        // AlleSpielerInDerLobbyUpdate runs.
        ContentLobbyListeLeeren();
        Debug.Log("2");
     }
    #region Steam
    private void SteamFreundeAnzeigen()  // Spieler-Host kann seine Freunde einladen
    {
        // Destroy takes effect at the end of the frame, so the old rows still exist while the new
        // ones are added below.
        foreach (Transform childOffeneSpiele in contentSteamfreunde.transform)  // erst Müll beseitigen
        {
            Destroy(childOffeneSpiele.gameObject);
        }

        // One row per friend, named by its index: the third friend's row is named "2".
        for (int i = 0; i < MeinSteam.MeineInstanz.GetListeSteamFreunde().Count; i++) // neu auflisten
        {
            GameObject freundObjekt = Instantiate(prefabSpielerzeile);           
            freundObjekt.transform.SetParent(contentSteamfreunde.transform);
            freundObjekt.name = i.ToString();
            // The row prefab must have a child called TextNameFreund, or Find returns null and
            // GetComponent throws.
            TextMeshProUGUI text = freundObjekt.transform.Find("TextNameFreund").GetComponent<TextMeshProUGUI>();
            text.text = MeinSteam.MeineInstanz.GetNamesDesSteamFreundes(MeinSteam.MeineInstanz.GetListeSteamFreunde()[i]);
        }
    }
    #endregion
    #endregion
    /// <summary>
    /// Fires when GameManager reports a network connection; only then is the join message from
    /// MeinNetzwerkManager hooked up.
    /// </summary>
    private void GameManager_OnEineNetzwerkverbindungSteht(object sender, System.EventArgs e)
    {
        Debug.Log("in Lobbypanel Netzwerkmanager-Events werden eingebunden");
                
        
        // Removed before it is added, so however many connections come up the handler is
        // subscribed once.
        MeinNetzwerkManager.MeineInstanz.OnIchBinAlsClientBeigetreten -= MeinNetzwerkManager_OnIchBinAlsClientBeigetreten;
        MeinNetzwerkManager.MeineInstanz.OnIchBinAlsClientBeigetreten += MeinNetzwerkManager_OnIchBinAlsClientBeigetreten;     
        
    }    
    /// <summary>
    /// Both subscriptions go away with the panel, so the managers no longer call into a destroyed
    /// object.
    /// </summary>
    void OnDestroy()
    {
        MeinNetzwerkManager.MeineInstanz.OnIchBinAlsClientBeigetreten -= MeinNetzwerkManager_OnIchBinAlsClientBeigetreten;
        GameManager.MeineInstanz.OnEineNetzwerkverbindungSteht -= GameManager_OnEineNetzwerkverbindungSteht;
    }
    #region 
    
    
    private void MeinNetzwerkManager_OnIchBinAlsClientBeigetreten(object sender, System.EventArgs e)
    {
        Debug.Log("in lobbypanel Event OnIchBinAlsClientBeigetreten wurde aufgerufen");
        UISteuerung.MeineInstanz.SetHinweisText("Lobby wurde erfolgreich betreten");
       
    }
    
   #endregion
    /// <summary>
    /// Rebuilds the whole list from GameManager's player list rather than adding single rows. For
    /// example, a host named Spieler1 and one guest give the rows "(Host) Spieler1" and the guest's
    /// plain name.
    /// </summary>
    public void AlleSpielerInDerLobbyUpdate()   // Alle Clients benachrichtigen über Spielerveränderung
    {
               
        ContentLobbyListeLeeren();       
        Debug.Log("3");

        foreach (var einzelnerSpieler in GameManager.MeineInstanz.GetSpielerListe())
        {            
            if (einzelnerSpieler.isServer == true)
            {
                SetNeuenSpielerInLobbyAnzeigen("(Host) " + einzelnerSpieler.spielerName);
            }
            else
            {
                SetNeuenSpielerInLobbyAnzeigen(einzelnerSpieler.spielerName);
            }         
        }
        Debug.Log("4");
    }
    private void SetNeuenSpielerInLobbyAnzeigen(string spielerName)
    {
        GameObject einzelerEintrag = Instantiate(prefabSpielerzeile);
        einzelerEintrag.transform.SetParent(ContentSpielerInDerLobby.transform);
        // SetParent keeps world scale by default, so under a scaled canvas the row would come out
        // the wrong size; the local scale is reset to 1.
        einzelerEintrag.transform.localScale = new Vector3(1f, 1f, 1f);
        TextMeshProUGUI name = einzelerEintrag.transform.Find("TextNameFreund").GetComponent<TextMeshProUGUI>();
        name.text = spielerName;

    }
    private void ContentLobbyListeLeeren()
    {
        foreach (Transform child in ContentSpielerInDerLobby.transform)
        {
            Destroy(child.gameObject);
        }
    }
    #region Levels/Minispiele  Auswahl
    /// <summary>
    /// Only the player whose own object is the server can change the level; a guest's click does
    /// nothing. SetUnterSpiel(-1) steps the choice one back, and the resulting choice is read back
    /// from GameManager before it is written to MirrorPlayer.
    /// </summary>
    public void NachlinksBTN()  // BTN in Lobby
    {  
        GameObject localMirrorPlayerGO = GameManager.MeineInstanz.GetMeinMirrorPlayerGO();
        if (localMirrorPlayerGO.GetComponent<NetworkIdentity>().isServer == true)
        {
            GameManager.MeineInstanz.SetUnterSpiel(-1);
            Debug.Log("call wird aufgerufen this.gameObject="+ this.gameObject.name);
            int levelNummer = GameManager.MeineInstanz.GetAktuelleSpielauswahl();
            localMirrorPlayerGO.GetComponent<MirrorPlayer>().NetworklobbyPanelLevelNummer = levelNummer;
            // alle Clients haben aktualisiertes Bild
            Debug.Log("NetworkClient.isConnecting=" + NetworkClient.isConnecting);

        }

    }
    /// <summary>
    /// Same as NachlinksBTN but steps forward by one.
    /// </summary>
    public void NachRechtsBTN()  // BTN in Lobby
    {
        GameObject localMirrorPlayerGO = GameManager.MeineInstanz.GetMeinMirrorPlayerGO();
        if (localMirrorPlayerGO.GetComponent<NetworkIdentity>().isServer == true)
        {
        GameManager.MeineInstanz.SetUnterSpiel(1);
            Debug.Log("call wird aufgerufen this.gameObject="+ this.gameObject.name);
            int levelNummer = GameManager.MeineInstanz.GetAktuelleSpielauswahl();
            localMirrorPlayerGO.GetComponent<MirrorPlayer>().NetworklobbyPanelLevelNummer = levelNummer;
            Debug.Log("NetworkClient.isConnecting=" + NetworkClient.isConnecting);

        }

    }
    /// <summary>
    /// wert is counted from 1: wert 3 shows levelBilderListe[2]. A wert of 0, or one above the
    /// list's count, throws an out-of-range exception. The picture changes only when GameManager's
    /// own player object is the local player.
    /// </summary>
    public void LevelBildAktualisieren(int wert)
    {
        Debug.Log("in LevelBildAktualisieren *******************");
        if (GameManager.MeineInstanz.GetMeinMirrorPlayerGO().GetComponent<NetworkIdentity>().isLocalPlayer == true)
        {
            Debug.Log("in LevelBildAktualisieren aktuelle Levelnummer="+wert);
            spielAuswahlImage.sprite = levelBilderListe[wert- 1];
        }
    }
    #endregion
    /// <summary>
    /// Marks the game as started before loading. The level name comes from the current choice, and
    /// the start call goes to the server's MirrorPlayer, not to the local one.
    /// </summary>
    public void SpielStartenButton()  
    {   
        GameObject serverMirrorPlayer = GameManager.MeineInstanz.GetServerMirrorPlayer();        
        Debug.Log("Spiel gestartet serverMirrorPlayer="+serverMirrorPlayer.name);        
        GameManager.MeineInstanz.SetIstSpielGestartet(true);
        string levelName = GameManager.MeineInstanz.GetUnterSpielAusListe(GameManager.MeineInstanz.GetAktuelleSpielauswahl()); // int für welches Level ausgewählt wurde
        Debug.Log("in SpielStartenButton levelname=" + levelName);
        serverMirrorPlayer.GetComponent<MirrorPlayer>().StartLevel1(levelName);
    }
    /// <summary>
    /// Host is checked first because a host is both server and client; stopping only the client
    /// would leave the server running. The later branches cover a pure client and a pure server.
    /// </summary>
    public void ZurueckButton()
    {
        // da noch keinem Levelscript von hier aus aufgerufen wurde, entfällt Transport1 auf Null setzen
                
        if (NetworkServer.active && NetworkClient.isConnected) // Es wurde ein Host eröffnet
        {
             MeinNetzwerkManager.MeineInstanz.StopHost();
        }
        else if (NetworkClient.isConnected)
        {
            MeinNetzwerkManager.MeineInstanz.StopClient();
        }
        else if (NetworkServer.active)
        {
             MeinNetzwerkManager.MeineInstanz.StopServer();
        }

        // Runs even if nothing was connected, so the player list and menu always go back to their
        // start state.
        GameManager.MeineInstanz.SpielerListeInitialisieren();
        UISteuerung.MeineInstanz.UIInitialisieren();
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Sends one Steam invite to each friend in MeinSteam's invite list, with the text as connect
    /// string; an empty list sends nothing.
    /// </summary>
    public void BTNEinladungSenden()
    {
        Debug.Log("Steam Einladung wird versandt");
        foreach (var unFreund in MeinSteam.MeineInstanz.GetListeEinzuladendeSpieler())
        {
            Debug.Log("Einladung wird versandt an: " + MeinSteam.MeineInstanz.GetNamesDesSteamFreundes(unFreund));            
            SteamFriends.InviteUserToGame(unFreund, "Spielleiters Spiel");
        }       
    }
}
