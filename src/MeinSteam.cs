/*
 * Connects Steam lobbies to the Mirror network manager through one persistent instance. Start
 * checks that Steam is running, then registers the Steam callbacks, loads the player's own ID and
 * name, and fills the friend list. A host calls HostLobby: a public lobby is created, the host
 * starts at once, and OnLobbyWurdeErstellt then writes the host address and a name into the lobby
 * data. A joining player calls GetLobbiesList. The callbacks show lobbies that carry a host
 * address, and once a lobby is entered the mode in modusFuerGetLobbyDaten decides whether the next
 * lobby data update starts the client. A separate list of friends to invite is kept for the UI.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using Mirror;
using UnityEngine.SceneManagement;
using System;

public class MeinSteam : MonoBehaviour
{
    /// <summary>
    /// Filled by SteamFreundeListeLaden at start; GetListeSteamFreunde hands out this same list,
    /// not a copy.
    /// </summary>
    [SerializeField] private List<CSteamID> listeSteamFreunde = new List<CSteamID>();
    /// <summary>
    /// GetListeEinzuladendeSpieler also returns this list itself, so callers' changes land here.
    /// </summary>
    [SerializeField] private List<CSteamID> listeFreundeDieEingeladenWerdenSollen = new List<CSteamID>();

    /// <summary>
    /// Held in fields so the registrations made in SteamCallbacksInit stay referenced as long as
    /// this object lives.
    /// </summary>
    protected Callback<LobbyCreated_t> lobbyWurdeErstellt;
    protected Callback<GameLobbyJoinRequested_t> EinClientMoechteBeitreten;
    protected Callback<LobbyEnter_t> LobbyBeigetreten;
    protected Callback<LobbyMatchList_t> LobbyList;
    protected Callback<LobbyDataUpdate_t> LobbyDataUpdated;
    protected Callback<LobbyInvite_t> EinladungErhalten;     // EinladungCALLBACK

    [SerializeField] private GameObject meinNetzwerkManagerGO = null;
    /// <summary>
    /// Set on every lobby entry and read in mode 1 to fetch that lobby's host address.
    /// </summary>
    private ulong aktuelleLobbyID;
    [SerializeField] private List<CSteamID> lobbyIDs = new List<CSteamID>();
    /// <summary>
    /// The host writes its Steam ID under this key; OnGetLobbyList skips lobbies with an empty
    /// value here.
    /// </summary>
    private const string HostAddressKey = "HostAddress";
    private CSteamID meineSteamId;
    private string meinSteamName;
    private ulong meineLobbyID;
    private bool isSteamInitErledigt = false;
    /// <summary>
    /// Cached in mode 1 so mode 2 can restart the client without reading lobby data again.
    /// </summary>
    private string ipAdresse;


    public int modusFuerGetLobbyDaten = 0;

    public static MeinSteam MeineInstanz
    {
        get;
        private set;
    }

    /// <summary>
    /// A second instance destroys its own GameObject and returns before claiming the slot; the
    /// first survives scene loads.
    /// </summary>
    private void Awake()
    {
        if (MeineInstanz != null)
        {
            Debug.LogError("Es ist mehr als ein MeinSteam vorhanden" + transform + "-" + MeineInstanz);
            Destroy(this.gameObject);
            return;
        }

        MeineInstanz = this;
        DontDestroyOnLoad(transform.gameObject);
    }
    
    void Start()
    {
        Debug.Log("in meinSteam Start");

        Debug.Log("in meinSteam Start2");

        // Steam callbacks, the player info and friends are set up only when the Steam client runs;
        // otherwise none of the lobby handlers ever fire.
        if (IstSteamAn() == true)
        {
            SteamCallbacksInit();
            SteamInfosLaden();
            // Needs SteamInfosLaden first, or meineSteamId would still be its default value.
            UISteuerung.MeineInstanz.SetHinweisText(SteamFriends.GetPersonaName() + " Steam-IP " + meineSteamId.ToString());
            SteamFreundeListeLaden();
        }
    }


    private void SteamCallbacksInit()
    {
        Debug.Log("SteamCallbacksInit wird ausgeführt");
        SteamAPI.Init();
        SteamAPI.RunCallbacks();

        // Each handler below runs when SteamAPI.RunCallbacks dispatches the matching result.
        lobbyWurdeErstellt = Callback<LobbyCreated_t>.Create(OnLobbyWurdeErstellt);
        EinClientMoechteBeitreten = Callback<GameLobbyJoinRequested_t>.Create(OnJoinRequest);
        LobbyBeigetreten = Callback<LobbyEnter_t>.Create(OnLobbyWurdeBetreten);
        LobbyList = Callback<LobbyMatchList_t>.Create(OnGetLobbyList);
        LobbyDataUpdated = Callback<LobbyDataUpdate_t>.Create(OnGetLobbyData);

        EinladungErhalten = Callback<LobbyInvite_t>.Create(MeinOnLobbyInvite);
    }


    public int GetAnzahlEinzuladendeSpieler()
    {
        return listeFreundeDieEingeladenWerdenSollen.Count;
    }

    public List<CSteamID> GetListeEinzuladendeSpieler()
    {
        return listeFreundeDieEingeladenWerdenSollen;
    }


    public void AddEinNeuerEinzuladenderSpieler(CSteamID neuerSpieler)
    {
        listeFreundeDieEingeladenWerdenSollen.Add(neuerSpieler);
    }


    /// <summary>
    /// Removes the first match only, and returns right after Remove because continuing a foreach
    /// over a changed List would throw; an absent ID changes nothing.
    /// </summary>
    public void DeleteEinenSpielerAusListeEinzuladenderSpielerLoeschen(CSteamID zuEntfernenderSpieler)
    {
        foreach (CSteamID einSpieler in listeFreundeDieEingeladenWerdenSollen)
        {
            if (einSpieler == zuEntfernenderSpieler)
            {
                listeFreundeDieEingeladenWerdenSollen.Remove(zuEntfernenderSpieler);
                return;
            }
        }
    }


    /// <summary>
    /// Linear scan using CSteamID equality; an empty list gives false.
    /// </summary>
    public bool IstSpielerInListeEinzuladenderSpieler(CSteamID zuSuchenderSpieler)
    {
        foreach (CSteamID einSpieler in listeFreundeDieEingeladenWerdenSollen)
        {
            if (einSpieler == zuSuchenderSpieler) return true;
        }
        return false;
    }

    /// <summary>
    /// Only logs the inviter's nickname; it does not join anything.
    /// </summary>
    private void MeinOnLobbyInvite(LobbyInvite_t result)
    {
        Debug.Log("Einladung erhalten");
        Debug.Log("SpielEinladung erhalten von:" + SteamFriends.GetPlayerNickname((CSteamID)result.m_ulSteamIDUser));
    }

    public void GetLobbiesList()
    {
        Debug.Log("GetLobbiListe");
        // The IDs and the UI entries are cleared before the request, because the callbacks only
        // append; lobby data updates add list entries again (mode 0), also after an earlier join.
        if (lobbyIDs.Count > 0) lobbyIDs.Clear();
        modusFuerGetLobbyDaten = 0;

        UISteuerung.MeineInstanz.AnsichtOffeneLobbysLoeschen();

        // Limits the reply to at most 60 lobbies.
        SteamMatchmaking.AddRequestLobbyListResultCountFilter(60);

        SteamMatchmaking.RequestLobbyList();
    }

    private void OnGetLobbyList(LobbyMatchList_t result)
    {
        Debug.Log("OnGetLobbyList wurde aufgerufen CALLBACK Anzahl Lobbys=" + result.m_nLobbiesMatching);
        // GetLobbyByIndex is only valid for indexes below the count given in this result.
        for (int i = 0; i < result.m_nLobbiesMatching; i++)
        {
            CSteamID lobbyID = SteamMatchmaking.GetLobbyByIndex(i);
            if (SteamMatchmaking.GetLobbyData(lobbyID, HostAddressKey) != "")
            {
                lobbyIDs.Add(lobbyID);
                SteamMatchmaking.RequestLobbyData(lobbyID);
            }
        }
    }

    private void OnGetLobbyData(LobbyDataUpdate_t result)
    {
        // While Level1 is active, every data update is ignored, so no list entry and no client
        // start happen there.
        if(SceneManager.GetActiveScene().name=="Level1")
        {
            return;
        }

        CSteamID lobbyId = (CSteamID)result.m_ulSteamIDLobby;

        string sLobbyName = SteamMatchmaking.GetLobbyData(lobbyId, "name");


        Debug.Log("OnGetLobbyData wurde aufgerufen CALLBACK lobbyID=" +lobbyId.ToString()+" Modus="+modusFuerGetLobbyDaten.ToString()+"result="+result.ToString());
        // Mode 0 adds the lobby to the UI list. Mode 1 is set by OnLobbyWurdeBetreten for a
        // joining client and starts the client with the host address. Mode 2 starts the client
        // again with the cached address, until GetLobbiesList asks for the list anew.
        switch (modusFuerGetLobbyDaten)
        {
            case 0:
                Debug.Log("case0");
                UISteuerung.MeineInstanz.EineOffeneLobbyAnzeigen(sLobbyName, lobbyId);
                break;
            case 1:
                // Trace: a client enters a lobby, OnLobbyWurdeBetreten sets mode 1, the next
                // update reads the address and starts the client, and then mode becomes 2.
                ipAdresse=SteamMatchmaking.GetLobbyData(new CSteamID(aktuelleLobbyID), HostAddressKey);
                Debug.Log("ipAdresse=" + ipAdresse);
                MeinNetzwerkManager.MeineInstanz.networkAddress = ipAdresse;
                MeinNetzwerkManager.MeineInstanz.StartClient();
                modusFuerGetLobbyDaten = 2;//da ich OnGetLobbyData jetzt zweimal aufgerufen wird 
                break;
            case 2:
                Debug.Log("case 2 ipAdresse="+ipAdresse);
                MeinNetzwerkManager.MeineInstanz.networkAddress = ipAdresse;
                MeinNetzwerkManager.MeineInstanz.StartClient();
                break;

            default:
                Debug.Log("default Break");
                break;
        }
    }

    private void SteamFreundeListeLaden()
    {
        // Counted and indexed with the same flag so indexes match; the earlier Clear keeps a
        // reload from adding duplicates.
        int iAnzahlSteamFreunde = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagAll);
        listeSteamFreunde.Clear();
        for(int i=0;i<iAnzahlSteamFreunde;i++)
        {
            CSteamID freundID = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagAll);
            listeSteamFreunde.Add(freundID);
        }
    }

    public List<CSteamID> GetListeSteamFreunde()
    {
        return listeSteamFreunde;
    }

    /// <summary>
    /// Runs when the player accepts a join through Steam; the result arrives in
    /// OnLobbyWurdeBetreten.
    /// </summary>
    private void OnJoinRequest(GameLobbyJoinRequested_t callback)
    {
        Debug.Log("Request To Join Lobby");
        SteamMatchmaking.JoinLobby(callback.m_steamIDLobby);
    }

    public void LobbyBeitreten(CSteamID lobbyID) 
    {
        Debug.Log("in MeinSteam LobbyBeitreten");
        SteamMatchmaking.JoinLobby(lobbyID);
        
    }


    //Public Methoden

    public void SteamInfosLaden()
    {
        meineSteamId = SteamUser.GetSteamID();
        meinSteamName = SteamFriends.GetPersonaName();
    }

    public bool IstSteamAn()
    {
        Debug.Log("in IstSteamAn");
        return SteamAPI.IsSteamRunning();
    }

    public string GetNamesDesSteamFreundes(CSteamID idDesFreundes)
    {
        return SteamFriends.GetFriendPersonaName(idDesFreundes);
    }

    public int GetAnzahlSteamFreunde()
    {
        return SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagAll);
    }

    public CSteamID GetFreundIDAnhandIndex(int meinIndex)
    {
        return SteamFriends.GetFriendByIndex(meinIndex, EFriendFlags.k_EFriendFlagAll);
    }

    /// <summary>
    /// True on a host as well, since a host runs the server.
    /// </summary>
    public bool BinIchDerSteamServer()
    {
        return NetworkServer.active;
    }

    public void SteamTransportAusMultiTransportLoeschen()
    {
        Debug.Log("Der SteamTransport wird gelöscht!!!");


        // Shrinks the transports array to length 1, keeping only the first entry; which transport
        // survives depends on the order in that array.
        Array.Resize(ref MeinNetzwerkManager.MeineInstanz.GetComponent<MultiplexTransport>().transports, 1);

    }


    public void HostLobby()
    {
        Debug.Log("in Hostlobby start");
        // CreateLobby answers later through OnLobbyWurdeErstellt, but the host starts right away,
        // so the server is active when the lobby entry callback arrives and takes the server
        // branch.
        SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePublic, MeinNetzwerkManager.MeineInstanz.maxConnections);
        Debug.Log("in Hostlobby ende");
        MeinNetzwerkManager.MeineInstanz.StartHost();
    }

    public void GetSteamIPAdresse()
    {
        
    }

    private void OnLobbyWurdeErstellt(LobbyCreated_t callback)
    {
        Debug.Log("OnLobbyWurdeErstellt wurden aufgerufen");
        // On failure no ID or lobby data is stored, so no host address is written.
        if (callback.m_eResult != EResult.k_EResultOK)
        {
            Debug.Log("Fehler beim Öffnen der Steam-Lobby");
            return;
        }


        meineLobbyID = callback.m_ulSteamIDLobby;

        Debug.Log("Lobby wurde erfolgreich erstellt  OnLobbyWurdeErstellt");

        // The value is the host's Steam ID as a decimal string; clients copy it into
        // networkAddress.
        SteamMatchmaking.SetLobbyData(new CSteamID(meineLobbyID), HostAddressKey, SteamUser.GetSteamID().ToString());
        SteamMatchmaking.SetLobbyData(new CSteamID(meineLobbyID), "name", "Nordlicht's Lobby");
    }



    /// <summary>
    /// Runs for both host and client after entering a lobby.
    /// </summary>
    private void OnLobbyWurdeBetreten(LobbyEnter_t callback) 
    {
        Debug.Log("OnLobbyWurdeBetreten wurde aufgerufen");
        aktuelleLobbyID = callback.m_ulSteamIDLobby;

        int anzahlSpieler= SteamMatchmaking.GetNumLobbyMembers(new CSteamID(aktuelleLobbyID));
        UnityEngine.Debug.Log("OnLobbyEntered Lobby wurde betreten von Anzahl Spieler:"+anzahlSpieler+"NetworkServer.active="+NetworkServer.active);

        string sLobbyName = SteamMatchmaking.GetLobbyData(new CSteamID(callback.m_ulSteamIDLobby), "name");
        UISteuerung.MeineInstanz.SetHinweisText(sLobbyName);

        // The host only shows the lobby name and leaves the mode unchanged.
        if (NetworkServer.active)
        {
            Debug.Log("in OnLobbyWurdeBetreten: Ich bin der Server");
            return;
        }

        string hostAdresse = SteamMatchmaking.GetLobbyData(new CSteamID(aktuelleLobbyID), HostAddressKey);
        Debug.Log("ich bin ein Client networkaddress=" + hostAdresse);
        // The client is not started here; that waits for the next lobby data update, handled in
        // mode 1.
        modusFuerGetLobbyDaten = 1;
        MeinNetzwerkManager.MeineInstanz.networkAddress = hostAdresse;
    }

}
