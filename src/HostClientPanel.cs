using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Mirror;
using Steamworks;
using kcp2k;
using Mirror.FizzySteam;


/// <summary>
/// Start panel: chooses host or client over Steam or LAN, sets the transport on the network
/// manager, then hands over to the lobby panel.
/// </summary>
public class HostClientPanel : MonoBehaviour
{

    [SerializeField] private TextMeshProUGUI hinweisText;
    [SerializeField] private GameObject hostBTN;
    [SerializeField] private GameObject clientBTN;
    [SerializeField] private GameObject lobbyPanel;
    [SerializeField] private GameObject lanSteamPanel;
    [SerializeField] private GameObject steamAnzeige;
    [SerializeField] private Sprite rot;
    [SerializeField] private Sprite gruen;
    [SerializeField] private Transport fizzySteamWorksTransport;
    private bool steamInfosGeladen = false;



    void OnEnable()
    {
        // Both checks only log; the panel is reset whatever connection already exists.
        if (NetworkClient.active)
        {
            Debug.Log("In HostClientPanel: Es besteht bereits eine Verbindung zum Server  NetworkClient.active");
        }
        if (MeinNetzwerkManager.MeineInstanz!= null && MeinNetzwerkManager.MeineInstanz.isNetworkActive) 
        {
            Debug.Log("In HostClientPanel: Es besteht bereits eine Verbindung zum Server");
        }

        AufStartwerteSetzen();
        InvokeRepeating("DauerhafterTestAufSteam", 0f, 1f); // Steam wird überprüft solange das Panel aktiv ist
    }

    void OnDisable()
    {
        // Stops the repeated Steam check; it is cancelled here by name, so a renamed method would
        // keep polling.
        CancelInvoke("DauerhafterTestAufSteam"); // Steam wird nicht mehr überprüft wenn Panel inaktiv
    }

    private void AufStartwerteSetzen()
    {
        Debug.Log("AufStartwerteSetzen");
        UISteuerung.MeineInstanz.SetBinIchDerServer(false);
        lanSteamPanel.SetActive(false);        
        UISteuerung.MeineInstanz.SetHinweisText("Ein Spiel eröffnen oder offenes Spiel suchen?");
        steamInfosGeladen = false;        
        // The player list is cleared on every return to this panel so earlier sessions leave no
        // entries.
        GameManager.MeineInstanz.SpielerListeInitialisieren();
        Debug.Log("AufStartwerteSetzen3");
    }


    public void ClickHostBTN() // wird im Inspektor aufgerufen
    {               
               
        UISteuerung.MeineInstanz.SetBinIchDerServer(true);
        GameManager.MeineInstanz.SetMeineSpielArt(GameManager.SpielArt.steamHost);

        // optische Anzeige mach die für den Spieler nicht sichtbar sind.
        gameObject.SetActive(false);
        lanSteamPanel.SetActive(false);
        Debug.Log("ClickHostBTN STEAM +MeinSteam.MeineInstanz.IstSteamAn()=" + MeinSteam.MeineInstanz.IstSteamAn().ToString());
        UISteuerung.MeineInstanz.SetHinweisText("HOST Steam Verbindung wurde geöffnet. Steam-Freunde einladen...");
        
        // Reuses an existing FizzySteamworks component and adds one only if missing, so repeated
        // hosting never stacks transports.
        if (MeinNetzwerkManager.MeineInstanz.TryGetComponent(out FizzySteamworks fizzySteamworks) == true)
        {
            MeinNetzwerkManager.MeineInstanz.Transport1Setzen(fizzySteamworks);
        }
        else
        {
            MeinNetzwerkManager.MeineInstanz.gameObject.AddComponent<FizzySteamworks>();
            MeinNetzwerkManager.MeineInstanz.Transport1Setzen(MeinNetzwerkManager.MeineInstanz.GetComponent<FizzySteamworks>());
        }

        // MeinNetzwerkManager fizzySteam einbinden. jetzt ist ein GameObject an dem ein Fizzysteam hängt
        MeinSteam.MeineInstanz.HostLobby();
        Debug.Log("ClickHostBTN5 STEAM");
        lobbyPanel.SetActive(true);

        // NetzwerkManager im Host wird über einen Callback gestartet wenn die Lobby erstellt wurde
       
    }

    public void ClickHostBTNLAN() // wird im Inspektor aufgerufen
    {
        Debug.Log("in ClickHostBTNLAN");
        UISteuerung.MeineInstanz.SetBinIchDerServer(true);
        Debug.Log("in ClickHostBTNLAN2");
        GameManager.MeineInstanz.SetMeineSpielArt(GameManager.SpielArt.lanHost);

        // optische Anzeige mach die für den Spieler nicht sichtbar sind.
        gameObject.SetActive(false);
        lanSteamPanel.SetActive(false);
        Debug.Log("ClickHostBTN-LAN +MeinSteam.MeineInstanz.IstSteamAn()=" + MeinSteam.MeineInstanz.IstSteamAn().ToString());
        // Steam is removed from the transports so the LAN host listens only over kcp.
        MeinSteam.MeineInstanz.SteamTransportAusMultiTransportLoeschen();
        UISteuerung.MeineInstanz.SetHinweisText("Lobby(LAN) wurde eröffnet. Warten auf Mitspieler...");

       
        // 1. kcp soll der Transport sein
        Debug.Log("ClickHostBTN3");

        MeinNetzwerkManager.MeineInstanz.Transport1Setzen(MeinNetzwerkManager.MeineInstanz.GetComponent<KcpTransport>());
        try
        {
            // A second LAN host on the same machine fails to bind the port.
            MeinNetzwerkManager.MeineInstanz.StartHost();
            Debug.Log("ClickHostBTN4");

        }
        catch (System.Exception)
        {
            Debug.Log("Fehler: Es wurde versucht innerhalb des LAN mehrere Server zu eröffnen. Socketfehler");
            
            // Falls back to joining the running host as a guest; the lobby panel below then shows
            // as it does for a guest.
            UISteuerung.MeineInstanz.SetBinIchDerServer(false);
            GameManager.MeineInstanz.SetMeineSpielArt(GameManager.SpielArt.lanClient);
            MeinNetzwerkManager.MeineInstanz.StartClient(); // Wenn schon ein Host läuft, wird der Client verbunden.
        }
        

        Debug.Log("ClickHostBTN5 LAN");
        lobbyPanel.SetActive(true);
    }



    public void ClickClientBTN()
    {
        UISteuerung.MeineInstanz.SetBinIchDerServer(false);
        GameManager.MeineInstanz.SetMeineSpielArt(GameManager.SpielArt.steamClient);
        lanSteamPanel.SetActive(false);
        UISteuerung.MeineInstanz.SetHinweisText("Offene Steam-Spiele werden gesucht...");

        MeinNetzwerkManager.MeineInstanz.SteamAlsTransportSetzen();  // MeinemNetzwerkmanager bereits bekannt machen

        lobbyPanel.SetActive(true);  // Lobby wird angezeigt. Offene Spiele vom Spiele werden aufgelistet.


        // Joining happens later, when the player picks a lobby from this list.
        MeinSteam.MeineInstanz.GetLobbiesList();  // offene Lobbys auflisten



        // der Player-Client wird in einem Callback gestartet wenn der Spieler ein geeignetes Spiel in der Liste ausgewählt hat
        // MeinSteam.MeineInstanz.LobbyBeitreten ist der Callback
        gameObject.SetActive(false);
    }
    public void ClickClientBTNLAN()
    {
        UISteuerung.MeineInstanz.SetBinIchDerServer(false);
        GameManager.MeineInstanz.SetMeineSpielArt(GameManager.SpielArt.lanClient);
        lanSteamPanel.SetActive(false);
        UISteuerung.MeineInstanz.SetHinweisText("Eine offene LAN-Lobby wird gesucht...");

        MeinNetzwerkManager.MeineInstanz.Transport1Setzen(MeinNetzwerkManager.MeineInstanz.GetComponent<KcpTransport>());

        // 2. StartClient
        MeinNetzwerkManager.MeineInstanz.StartClient();

        lobbyPanel.SetActive(true);  // Lobby wird angezeigt. 
        
         gameObject.SetActive(false);

    }

    /// <summary>
    /// Switches between the Steam and kcp transports according to Steam status and colours the
    /// indicator green or red.
    /// </summary>
    private void SteamFarbeDefinieren(bool _istSteamAn)
    {
        if(_istSteamAn == true)
        {
            steamAnzeige.GetComponent<Image>().sprite = gruen;
            // Steam components and infos are set up only once per panel visit; AufStartwerteSetzen
            // resets this flag. A SteamManager already there is reused, not added again.
            if(steamInfosGeladen == false)
            {
                MeinNetzwerkManager.MeineInstanz.gameObject.GetComponent<FizzySteamworks>().enabled = true;
                if (!MeinNetzwerkManager.MeineInstanz.TryGetComponent(out SteamManager steamManager))
                    steamManager = MeinNetzwerkManager.MeineInstanz.gameObject.AddComponent<SteamManager>();
                steamManager.enabled = true;
                MeinNetzwerkManager.MeineInstanz.gameObject.GetComponent<KcpTransport>().enabled = false;
                MeinSteam.MeineInstanz.SteamInfosLaden();
                steamInfosGeladen = true;
            }           
        }
        else
        {
            steamAnzeige.GetComponent<Image>().sprite = rot;
            MeinNetzwerkManager.MeineInstanz.gameObject.GetComponent<KcpTransport>().enabled = true;
            MeinNetzwerkManager.MeineInstanz.gameObject.GetComponent<FizzySteamworks>().enabled = false;                        
        }
    }


    /// <summary>
    /// Polled through Invoke by name; see the CancelInvoke in OnDisable.
    /// </summary>
    void DauerhafterTestAufSteam()
    {
        SteamFarbeDefinieren(MeinSteam.MeineInstanz.IstSteamAn());
    }
}
