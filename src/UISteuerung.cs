/*
 * Singleton controller for the start and lobby menus: it switches panels, fills the lists of open
 * Steam lobbies and Steam friends, and sets the notice text. Start subscribes to the GameManager
 * connection event, and each connection then subscribes to the network manager's leave event. The
 * leave handler shows a notice, resets the player list and rebuilds the start menu one second
 * later through UIInitialisieren. The server flag is only stored here for other code to set and
 * read. Quitting also goes through a one-second delayed Invoke after the notice text is set.
 */
using Mirror;
using Steamworks;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UISteuerung : MonoBehaviour
{
    //Nur vom Server lesbar, setzen:
    private bool binIchDerServer;

    //Singleton:
    public static UISteuerung MeineInstanz { get; private set; }

    private void Awake()
    {
        // A second instance logs an error and destroys its own game object, keeping the first one;
        // the return stops it from overwriting MeineInstanz.
        if (MeineInstanz != null)
        {
            Debug.LogError("Es ist mehr als eine UISteuerung vorhanden" + transform + "-" + MeineInstanz);
            Destroy(gameObject);
            return;
        }
        MeineInstanz = this;
        // The app starts in a borderless full-screen window; AnwendungVerkleinern switches between
        // this and windowed.
        Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
    }

    //Inspector

    //Panels ein und ausschalten
    [SerializeField] private GameObject hostClientPanel;
    [SerializeField] private GameObject lANSteamPanel;

    //Steam
    [SerializeField] private GameObject steamAnzeige;
    /// <summary>
    /// rot and gruen are the Steam status icons that UIInitialisieren picks between.
    /// </summary>
    [SerializeField] private Sprite rot;
    [SerializeField] private Sprite gruen;
    [SerializeField] private GameObject steamButtons;
    [SerializeField] private GameObject lanButtons;

    //Panels in Spiel und Lobby
    [SerializeField] private GameObject lobbyPanel;

    /// <summary>
    /// Friends view, hidden again whenever UIInitialisieren runs.
    /// </summary>
    [SerializeField] private GameObject AnsichtSteamfreunde;
    [SerializeField] private GameObject contentOrdnerFreundeliste;
    [SerializeField] private GameObject ContentSpielerInDerLobby;
    [SerializeField] private GameObject contentLobbysAnzeige;    //OffeneLobbysAnzeigen aus der überschrift wird hier angezeigt

    //Prefabs
    [SerializeField] private GameObject prefabLobbyAnzeige;
    /// <summary>
    /// Each friend row is built from this prefab; it needs a TextMeshProUGUI child and an
    /// OnlineStatusImage/ImageAnzeige path, or the Find chain in AnsichtSteamFreundLaden gets null
    /// and the next access throws.
    /// </summary>
    [SerializeField] private GameObject prefabEintragFreundesliste;

    //Cosmetic
    [SerializeField] private Material grau;
    [SerializeField] private Material gruenLeuchtend;
    [SerializeField] private Sprite checkMarkSprite;
    [SerializeField] private Sprite knobSprite;
    [SerializeField] private TextMeshProUGUI hinweisText;
    [SerializeField] private TextMeshProUGUI spielnameText;

    //Listen
    [SerializeField] private List<GameObject> listeLobbysGO = new List<GameObject>();

    //GO:
    [SerializeField] private GameObject btnStart;


    private void Start()
    {
        // GameManager.MeineInstanz must already be set when Start runs; OnDisable removes this
        // handler again.
        GameManager.MeineInstanz.OnEineNetzwerkverbindungSteht += GameManager_OnEineNetzwerkverbindungSteht;
        UIInitialisieren();
    }

    public void LobbyListeLoeschen()
    {
        // Only rows added by OffeneLobbysAnzeigen are in this list; AnsichtOffeneLobbysLoeschen
        // instead destroys every child of contentLobbysAnzeige.
        foreach (GameObject eintrag in listeLobbysGO)
            Destroy(eintrag);
        listeLobbysGO.Clear();
    }

    /// <summary>
    /// Called with the full list of lobby IDs and one data update; only lobbies whose ID matches
    /// the update get a row.
    /// </summary>
    public void OffeneLobbysAnzeigen(List<CSteamID> lobbyIDsListe, LobbyDataUpdate_t result)
    {
        for (int i = 0; i < lobbyIDsListe.Count; i++)
        {
            // For example, with three IDs in the list and an update for the second, exactly one
            // row is built; a later update for the same lobby builds another row.
            if (lobbyIDsListe[i].m_SteamID == result.m_ulSteamIDLobby)
            {
                GameObject lobby = Instantiate(prefabLobbyAnzeige);
                lobby.transform.SetParent(contentLobbysAnzeige.transform);

                //Lobby-Name?
                string lobbyName = SteamMatchmaking.GetLobbyData(lobbyIDsListe[i], "name");
                // The name comes from the lobby's Steam metadata key "name", and the same string
                // is also used as the row object's name.
                CSteamID lobbyID = lobbyIDsListe[i];

                lobby.name = lobbyName;
                lobby.GetComponent<EintragOffeneSpiele>().lobbyName = lobbyName;
                lobby.GetComponent<EintragOffeneSpiele>().lobbyID = lobbyID;
                lobby.GetComponent<EintragOffeneSpiele>().SetLobbyDaten();

                // Kept here so LobbyListeLoeschen can destroy it later.
                listeLobbysGO.Add(lobby);
            }
        }
    }

    /// <summary>
    /// The leave handler is removed before it is added, so it stays subscribed once however many
    /// connection events arrive.
    /// </summary>
    private void GameManager_OnEineNetzwerkverbindungSteht(object sender, System.EventArgs e)
    {
        Debug.Log("inUIsteuerung " + "Netzwerkmanager-Events werden eingebunden");

        //NetzwerkManager events einbinden
        MeinNetzwerkManager.MeineInstanz.OnMeinClientHatDasSpielVerlassen -= Mein_OnMeinClientHatDasSpielVerlassen;
        MeinNetzwerkManager.MeineInstanz.OnMeinClientHatDasSpielVerlassen += Mein_OnMeinClientHatDasSpielVerlassen;
    }

    private void OnDisable()
    {
        // Removing a handler that was never added is harmless in C#, so this works even if no
        // connection event ever arrived.
        MeinNetzwerkManager.MeineInstanz.OnMeinClientHatDasSpielVerlassen -= Mein_OnMeinClientHatDasSpielVerlassen;
        GameManager.MeineInstanz.OnEineNetzwerkverbindungSteht -= GameManager_OnEineNetzwerkverbindungSteht;
    }

    public void UIInitialisieren()
    {
        //Aktualisierungen
        gameObject.SetActive(true);

        // Back to the start menu: the connection choice panels are shown, and the lobby panel and
        // start button are hidden.
        hostClientPanel.SetActive(true);
        lANSteamPanel.SetActive(true);

        spielnameText.gameObject.SetActive(true);
        lobbyPanel.SetActive(false);
        btnStart.SetActive(false);
        hinweisText.gameObject.SetActive(true);

        // Resetting the UI also marks the game as not started in GameManager.
        GameManager.MeineInstanz.SetIstSpielGestartet(false);
        AnsichtSteamfreunde.SetActive(false);
        lanButtons.SetActive(true);
        try
        {
            // Steam buttons are shown and the status icon uses gruen only when IstSteamAn returns
            // true; otherwise the buttons are hidden and the icon uses rot.
            if (MeinSteam.MeineInstanz.IstSteamAn())
            {
                steamButtons.SetActive(true);
                steamAnzeige.GetComponent<Image>().sprite = gruen;
            }
            else
            {
                steamButtons.SetActive(false);
                steamAnzeige.GetComponent<Image>().sprite = rot;
            }
        }
        catch (System.Exception)
        {
            Debug.Log("Fehler ignorieren, ist weil Steam noch nicht an ist");
            throw;
        }
    }

    public void LobbyAktualisieren()
    {
        // Delegates to the LobbyPanel component that must sit on lobbyPanel.
        lobbyPanel.GetComponent<LobbyPanel>().AlleSpielerInDerLobbyUpdate();
    }

    /// <summary>
    /// When the server is lost, show the notice, reset the player list, then rebuild the start
    /// menu a second later.
    /// </summary>
    private void Mein_OnMeinClientHatDasSpielVerlassen(object sender, System.EventArgs e)
    {
        SetHinweisText("Lobby verlassen - keine Verbindung zum Server.");
        GameManager.MeineInstanz.SpielerListeInitialisieren();
        // Invoke looks the method up by its name string, so the string must match UIInitialisieren
        // exactly.
        Invoke("UIInitialisieren", 1f);
    }

    public GameObject GetLobbyPanel()
    {
        return lobbyPanel;
    }

    /// <summary>
    /// Same effect as HinweisTextSetzen.
    /// </summary>
    public void SetHinweisText(string neuerText)
    {
        hinweisText.text = neuerText;
    }

    public bool GetBinIchDerServer()
    {
        return binIchDerServer;
    }

    /// <summary>
    /// Only stored; within this class, only GetBinIchDerServer reads it.
    /// </summary>
    public void SetBinIchDerServer(bool info)
    {
        binIchDerServer = info;
    }

    #region GUI für Lobby

    public void AnsichtFreundeListeLoeschen()
    {
        // Destroy takes effect at the end of the frame, so these children remain in the hierarchy
        // until then.
        foreach (Transform item in contentOrdnerFreundeliste.transform)
            Destroy(item.gameObject);
    }

    public void AnsichtMitspielerListeLoeschen()
    {
        foreach (Transform spieleAnzeigeImSlot in ContentSpielerInDerLobby.transform)
            Destroy(spieleAnzeigeImSlot.gameObject);
    }

    public void AnsichtOffeneLobbysLoeschen()
    {
        foreach (Transform spielAnzeigeInDerListe in contentLobbysAnzeige.transform)
            Destroy(spielAnzeigeInDerListe.gameObject);
    }

    public void EineOffeneLobbyAnzeigen(string _lobbyName, CSteamID _lobbyID)
    {
        // Unlike OffeneLobbysAnzeigen, this row is neither renamed nor added to listeLobbysGO, so
        // LobbyListeLoeschen won't remove it.
        GameObject lobby = Instantiate(prefabLobbyAnzeige);
        lobby.transform.SetParent(contentLobbysAnzeige.transform);

        lobby.GetComponent<EintragOffeneSpiele>().lobbyName = _lobbyName;
        lobby.GetComponent<EintragOffeneSpiele>().lobbyID = _lobbyID;
        lobby.GetComponent<EintragOffeneSpiele>().SetLobbyDaten();
    }

    #endregion GUI für Lobby

    public void AnwendungVerkleinern()
    {
        // Switches from full screen to windowed; from any other mode it goes back to a borderless
        // full-screen window.
        if (Screen.fullScreen)
        {
            Screen.fullScreenMode = FullScreenMode.Windowed;
            return;
        }
        Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
    }

    public void HinweisTextSetzen(string neuerText)
    {
        hinweisText.text = neuerText;
    }

    public void AnsichtSteamFreundLaden(string nameFreund, bool isOnline, int nr)
    {
        GameObject anzeigeSteamfreund = Instantiate(prefabEintragFreundesliste);
        anzeigeSteamfreund.GetComponentInChildren<TextMeshProUGUI>().text = nameFreund;
        anzeigeSteamfreund.transform.SetParent(contentOrdnerFreundeliste.transform);
        // SetParent keeps the world transform by default, which can change the local scale under a
        // scaled canvas, so the scale is set back to 1.
        anzeigeSteamfreund.transform.localScale = new Vector3(1f, 1f, 1f);

        //benenne das gelle um mit der Nr aus der Steamliste, wird bei Eintrag Anklicken ausgewertet
        anzeigeSteamfreund.name = nr.ToString();

        //Icon der Anzeige holen
        GameObject Icon = anzeigeSteamfreund.transform.Find("OnlineStatusImage").Find("ImageAnzeige").gameObject;

        // Online friends get the check mark with the glowing material; offline ones get the knob
        // sprite with the material cleared, so the Image falls back to its default UI material.
        if (isOnline)
        {
            Icon.GetComponent<Image>().sprite = checkMarkSprite;
            Icon.GetComponent<Image>().material = gruenLeuchtend;
        }
        else
        {
            Icon.GetComponent<Image>().sprite = knobSprite;
            Icon.GetComponent<Image>().material = null;
        }
    }

    private void ProgrammBeenden()
    {
        // Application.Quit has no effect inside the Unity editor.
        Application.Quit();
    }

    /// <summary>
    /// Zeigt einen Hinweistext an und beendet das Programm nach einer Sekunde.
    /// </summary>
    public void ProgrammBeendungVorbereiten()
    {
        SetHinweisText("Programm wird beendet...");
        // Invoke finds ProgrammBeenden by its name string, which also works for this private
        // method.
        Invoke("ProgrammBeenden", 1f);
    }
}
