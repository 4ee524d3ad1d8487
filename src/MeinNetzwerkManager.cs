using UnityEngine;
using Mirror;
using kcp2k;
using Mirror.FizzySteam;
using System.Collections.Generic;
using System;

/// <summary>
/// Mirror NetworkManager that swaps the first MultiplexTransport slot between kcp (LAN) and
/// FizzySteamworks (Steam) and forwards connection and scene events.
/// </summary>
public class MeinNetzwerkManager : NetworkManager
{

    public static MeinNetzwerkManager MeineInstanz { get; private set; }
    
    public event EventHandler<GameObject> OnEinClientIstGegangen;
    public event EventHandler OnMeinClientHatDasSpielVerlassen;
    public event EventHandler OnIchBinAlsClientBeigetreten;    
    public event EventHandler OnIchBinClientDieSceneIstErfolgreichGeladenWorden;    
    public event EventHandler OnSceneIstAufServerGewechseltWorden;

    List<Transport> transportListe = new();

    /// <summary>
    /// Does not call base.Awake, so Mirror's own singleton and setup in NetworkManager.Awake do not
    /// run here.
    /// </summary>
    public override void Awake()
    {
        Debug.Log("in NN awake");
       
            if (MeineInstanz != null)
            {
                Debug.LogError("Es ist mehr als ein NetzwerkManager vorhanden" + transform + "-" + MeineInstanz);
                Destroy(gameObject);
                return;
            }

            MeineInstanz = this;
        
        Debug.Log("in NN awake Ende");
    }

    public override void Start()
    {
        TransporteINIT();
    }

    private void OnEnable()
    {
        
        
    }

    /// <summary>
    /// Shrinks the multiplex list to one slot holding kcp, so only one transport is active.
    /// transportListe[0] becomes the reference Transport1Setzen compares against to decide LAN
    /// versus Steam.
    /// </summary>
    public void TransporteINIT()
    {
        Debug.Log("1111");
        transportListe.Clear();
        Debug.Log("2222");
        Array.Resize(ref GetComponent<MultiplexTransport>().transports, 1);
        Debug.Log("3333");
        GetComponent<MultiplexTransport>().transports[0] = GetComponent<KcpTransport>();
        Debug.Log("4444");
        transportListe.Add(GetComponent<KcpTransport>());
        Debug.Log("5555");
    }

    /// <summary>
    /// Adds FizzySteamworks together with SteamManager if missing, switches kcp off (it stays for a
    /// later LAN game), then puts Steam into slot 0.
    /// </summary>
    public void SteamAlsTransportSetzen()
    {
        // checke ob im GO SteamManager abgelegt ist andernfalls erst erstellen
        
        if (!TryGetComponent<FizzySteamworks>(out _ )) 
        {
            gameObject.AddComponent<FizzySteamworks>();          
            gameObject.AddComponent<SteamManager>();


        }

        // Steamtransport eingeschaltet, kcp Transport ausschalten

        if (TryGetComponent<KcpTransport>(out _))
        {
            gameObject.GetComponent<KcpTransport>().enabled = false;

        }

        if (TryGetComponent<SteamManager>(out SteamManager steaminstance))
            steaminstance.enabled = true;


        else gameObject.AddComponent<SteamManager>();
        GetComponent<MultiplexTransport>().transports[0] = GetComponent<FizzySteamworks>();
        GetComponent<SteamManager>().enabled =true;

    }

    /// <summary>
    /// Any transport other than transportListe[0] switches to Steam. Requires TransporteINIT to
    /// have run, otherwise indexing the empty list throws.
    /// </summary>
    public void Transport1Setzen(Transport neuerTransport)
    { 
        Debug.Log("Transport wird gesetzt auf:"+neuerTransport+"anzahl in liste="+ transportListe.Count);
       
        Array.Resize(ref GetComponent<MultiplexTransport>().transports, 1);


        // scheint andersrum verwirrend, aber in alphabetischer Reihenfolge steht Kcp vor Fizzy und so ist das hier eher intuitiv wenn man Kcp aus versehen mit in die listeTransport respektive in die MEistertransporliste packt

        if (neuerTransport == transportListe[0])
        {
            GetComponent<MultiplexTransport>().transports[0] = this.GetComponent<KcpTransport>();
            // schalte ev Steam aus
            if (TryGetComponent<SteamManager>(out SteamManager steaminstance))
            {
                // Steam is only disabled when MeinSteam reports it running.
                if (MeinSteam.MeineInstanz.IstSteamAn()) 
               {
                    steaminstance.enabled = false;
                }
                
            }
            
        }
        else 
            {
                Debug.Log("inTransport1Setzen Steam wird angeschaltet ");
                // schalte Steam an
                if (TryGetComponent<FizzySteamworks>(out FizzySteamworks fizzySteamworks))
                    GetComponent<MultiplexTransport>().transports[0] = fizzySteamworks;

                else
                {
                    gameObject.AddComponent<FizzySteamworks>();
                    GetComponent<MultiplexTransport>().transports[0] = this.GetComponent<FizzySteamworks>();
                }

                if (TryGetComponent<SteamManager>(out SteamManager steaminstance))
                    steaminstance.enabled = true;
                else
                {
                    gameObject.AddComponent<SteamManager>();
                    GetComponent<SteamManager>().enabled = true;
                }
            }
    }


    /// <summary>
    /// conn.identity is null for a client that never got a player object, such as one turned away
    /// after the round started; no player has left then, and base.OnServerDisconnect still runs.
    /// </summary>
    public override void OnServerDisconnect(NetworkConnectionToClient conn) 
    {
        Debug.Log("Netzwerkmanager OnServerDisconnect Ein Client ist gegangen!");
        try
        {
            if (conn.identity != null) OnEinClientIstGegangen?.Invoke(this, conn.identity.gameObject);
        }
        catch (Exception)
        {
            Debug.Log("Ein Client wurde nicht ins Spiel gelassen, weil er nach dem Spielstart kam. Folgenden Fehler ignorieren");
            throw;
        }
      
        base.OnServerDisconnect(conn); 
    }

    public override void OnServerConnect(NetworkConnectionToClient conn)
    {
        // sobald die Szene im laufenden spiel wechselt, kann kein neuer Mensch mehr rein
        Debug.Log("OnServerConnect ");
        // Late joiners are turned away while a round runs. At connect time the client has no player
        // object (conn.identity is null) that could tell it, so its connection is closed; its
        // OnClientDisconnect then brings it back to the menu.
        if (GameManager.MeineInstanz.GetIstSpielGestartet())
        {
            try
            {
                //Trenne diesen einen Client, weil die Zeit von den anderen schon froszen wurde und das Spiel schon läuft
                // konnte ich nicht direkt ansprechen, weil Client nicht mit dem Server verbunden ist.
                conn.Disconnect();
            }
            catch (Exception)
            {
                Debug.Log("folgenden Fehler ignorieren");
                throw;
            }

           
        }

        base.OnServerConnect(conn);
        Debug.Log("OnServerConnect2 ");

    } 

    public override void OnServerAddPlayer(NetworkConnectionToClient conn) 
    {
        Debug.Log("OnServerAddPlayer conn=");
        base.OnServerAddPlayer(conn);        
    }
    
    public override void OnClientNotReady() 
    {
        Debug.Log("OnClientNotReady (Server ist nicht ready!) im Netzwerkmanager");
        base.OnClientNotReady();
    }

    public override void OnApplicationQuit()
    {
        Debug.Log("OnApplicationQuit im Netzwerkmanager");
        base.OnApplicationQuit();
    }
   
    /* ich glaub wenn man jede szene anders aufbaut (also hier laden die server die neue szene) reicht das hier als event..
     nur wenn die szene aufm server und client gleich ist (sprich jedesmal der server das laden steuert) 
     kann man auch die methode onserverChangedscene bzw onclientscenechanged
     */
    public override void OnServerSceneChanged(string sceneName) 
    {
        Debug.Log("OnServerSceneChanged sceneName="+sceneName);
        base.OnServerSceneChanged(sceneName);      
    }

    public override void ServerChangeScene(string newSceneName) 
    {
        Debug.Log("ServerChangeScene Jetzt Scene wechseln! newSceneName="+ newSceneName);

        base.ServerChangeScene(newSceneName);
    }


    /// <summary>
    /// Raised before base starts the scene load, so listeners still see the old scene.
    /// </summary>
    public override void OnServerChangeScene(string newSceneName)
    {
        Debug.Log("OnServerChangeScene newSceneName="+ newSceneName);
        // benauchrichtige alle, dessen es intressiert
        OnSceneIstAufServerGewechseltWorden?.Invoke(this, EventArgs.Empty);

        base.OnServerChangeScene(newSceneName);
    }

    /// <summary>
    /// Raised after base has finished, so listeners can use the newly loaded client scene.
    /// </summary>
    public override void OnClientSceneChanged()
    {
        Debug.Log("OnClientSceneChanged");

        base.OnClientSceneChanged();
        // benauchrichtige alle, dessen es intressiert
        OnIchBinClientDieSceneIstErfolgreichGeladenWorden?.Invoke(this, EventArgs.Empty);



    }

    public override void OnStopClient()
    {
        Debug.Log("OnStopClient");
        base.OnStopClient();
    }

    public override void OnStopHost()
    {
        Debug.Log("OnStopHost");
        base.OnStopHost();
    }

    public override void OnStopServer()
    {
        Debug.Log("OnStopServer");
        base.OnStopServer();
    }

    public override void OnClientDisconnect()
    {
        //wird nur für den Client aufgerufen, der sich verbindet
        Debug.Log("Mein Client wurde abgemeldet");
        OnMeinClientHatDasSpielVerlassen?.Invoke(this, EventArgs.Empty);      
        base.OnClientDisconnect();
    }

    /// <summary>
    /// GameManager is informed before the own event is raised, so its listeners react first.
    /// </summary>
    public override void OnStartClient()
    {     
        Debug.Log("im netzwerkmanager: OnStartClient");
        base.OnStartClient();       
        GameManager.MeineInstanz.NetzwerkManagerHatEineVerbindung();
        // benachrichtige alle, dessen es intressiert,dass ein Clienthost gestartet wurde
        OnIchBinAlsClientBeigetreten?.Invoke(this, EventArgs.Empty);
        


    }

    public override void OnStartHost()
    {
        Debug.Log("im netzwerkmanager: OnStartHost singleton="+NetworkManager.singleton);
        base.OnStartHost();
    }


}
