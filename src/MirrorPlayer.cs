using System.Collections.Generic;
using System.Linq;
using Mirror;
using Steamworks;
using UnityEngine;

/// <summary>
/// The networked player (playerPrefab) of every player. It registers with GameManager, lets the
/// server keep the player list and hand it to every client in one order, carries the host's level
/// choice and scene change, and relays the hangman round between the clients.
/// </summary>
public class MirrorPlayer : NetworkBehaviour
{
    [SyncVar(hook = nameof(LevelNummerGeaendert))]
    public int lobbyPanelLevelNummer = 1;

    // Mirror's weaver generates this property for the SyncVar.
    public int NetworklobbyPanelLevelNummer
    {
        get => lobbyPanelLevelNummer;
        set => SyncVarSetzen(ref lobbyPanelLevelNummer, value, nameof(lobbyPanelLevelNummer));
    }

    public override void OnStartClient()
    {
        // Player objects live on through scene loads; GameManager keeps them in its list.
        DontDestroyOnLoad(gameObject);
    }

    public override void OnStartLocalPlayer()
    {
        GameManager.MeineInstanz.SetMeinMirrorPlayerGO(gameObject);
        MeinNetzwerkManager.MeineInstanz.OnIchBinClientDieSceneIstErfolgreichGeladenWorden += SzeneGeladen;
        if (isServer)
        {
            MeinNetzwerkManager.MeineInstanz.OnEinClientIstGegangen += EinClientIstGegangen;
        }
        CMDSpielerAnmelden(MeinSteam.MeineInstanz.IstSteamAn() ? SteamFriends.GetPersonaName() : "Spieler " + netId);
    }

    void OnDestroy()
    {
        if (isLocalPlayer && MeinNetzwerkManager.MeineInstanz != null)
        {
            MeinNetzwerkManager.MeineInstanz.OnIchBinClientDieSceneIstErfolgreichGeladenWorden -= SzeneGeladen;
            MeinNetzwerkManager.MeineInstanz.OnEinClientIstGegangen -= EinClientIstGegangen;
        }
    }

    #region Spielerliste und Lobby
    [Command]
    void CMDSpielerAnmelden(string spielerName)
    {
        if (Command(nameof(CMDSpielerAnmelden), spielerName)) return;
        // On the server only the host's own player is the local player.
        GameManager.MeineInstanz.AddNeuerSpieler(gameObject, spielerName, isLocalPlayer);
        SpielerlisteVerteilen();
    }

    // On the server (the host's player): a guest has left.
    void EinClientIstGegangen(object sender, GameObject mirrorPlayerGO)
    {
        GameManager.MeineInstanz.SpielerIstGegangen(mirrorPlayerGO);
        SpielerlisteVerteilen();
    }

    void SpielerlisteVerteilen()
    {
        List<GameManager.Spieler> liste = GameManager.MeineInstanz.GetSpielerListe();
        RpcSpielerliste(liste.Select(s => (int)s.mirrorPlayerGO.GetComponent<NetworkIdentity>().netId).ToArray(),
            liste.Select(s => s.spielerName).ToArray(), liste.Select(s => s.isServer).ToArray());
    }

    // Every client holds the server's list in the server's order.
    [ClientRpc]
    void RpcSpielerliste(int[] netIds, string[] namen, bool[] istServer)
    {
        if (ClientRpc(nameof(RpcSpielerliste), netIds, namen, istServer)) return;
        List<GameManager.Spieler> liste = new List<GameManager.Spieler>();
        for (int i = 0; i < netIds.Length; i++)
        {
            if (NetworkClient.spawned.TryGetValue((uint)netIds[i], out NetworkIdentity identity))
            {
                liste.Add(new GameManager.Spieler { mirrorPlayerGO = identity.gameObject, spielerName = namen[i], isServer = istServer[i] });
            }
        }
        GameManager.MeineInstanz.SetNeueListe(liste);
        if (UISteuerung.MeineInstanz != null)
        {
            UISteuerung.MeineInstanz.LobbyAktualisieren();
        }
    }

    void LevelNummerGeaendert(int alteNummer, int neueNummer)
    {
        if (UISteuerung.MeineInstanz != null)
        {
            UISteuerung.MeineInstanz.GetLobbyPanel().GetComponent<LobbyPanel>().LevelBildAktualisieren(neueNummer);
        }
    }

    // Host: loads the chosen scene for everyone.
    public void StartLevel1(string levelName)
    {
        MeinNetzwerkManager.MeineInstanz.ServerChangeScene(levelName);
    }

    // In a level with spawn points the own figure starts at one of them.
    void SzeneGeladen(object sender, System.EventArgs e)
    {
        if (GameObject.Find("SpawnPunkte") != null)
        {
            transform.position = GameManager.MeineInstanz.GetSpawnPunkt().transform.position;
        }
    }
    #endregion

    #region Galgenspiel
    [Command]
    public void CMDInfoQuizmasterVerteilen(int quizmasterNr)
    {
        if (Command(nameof(CMDInfoQuizmasterVerteilen), quizmasterNr)) return;
        RpcQuizmasterInfo(quizmasterNr);
    }

    [ClientRpc]
    void RpcQuizmasterInfo(int quizmasterNr)
    {
        if (ClientRpc(nameof(RpcQuizmasterInfo), quizmasterNr)) return;
        LevelManagerGalgenSpiel.MeineInstanz.QuizmasterInfoVomServerEmpfangen(quizmasterNr);
    }

    // The server fixes the guessing order and who guesses first.
    [Command]
    public void RatewortAnAlleSenden(string ratewort)
    {
        if (Command(nameof(RatewortAnAlleSenden), ratewort)) return;
        LevelManagerGalgenSpiel.MeineInstanz.SpielerreihenfolgeFestlegen();
        RpcRatewort(ratewort, LevelManagerGalgenSpiel.MeineInstanz.GetNummerDesNaechstenSpielers());
    }

    [ClientRpc]
    void RpcRatewort(string ratewort, int spielerAmZug)
    {
        if (ClientRpc(nameof(RpcRatewort), ratewort, spielerAmZug)) return;
        LevelManagerGalgenSpiel.MeineInstanz.RatenVorbereiten(ratewort);
        LevelManagerGalgenSpiel.MeineInstanz.RatenStarten();
        if (!IchBinAmZug(spielerAmZug))
        {
            LevelManagerGalgenSpiel.MeineInstanz.IchBinGeradeNichtDran();
        }
    }

    [Command]
    public void CMDGedrueckterBuchstabeAnAlleSenden(int buchstabenNr)
    {
        if (Command(nameof(CMDGedrueckterBuchstabeAnAlleSenden), buchstabenNr)) return;
        RpcBuchstabe(buchstabenNr, LevelManagerGalgenSpiel.MeineInstanz.GetNummerDesNaechstenSpielers());
    }

    // While the round goes on, the turn passes to the next guesser.
    [ClientRpc]
    void RpcBuchstabe(int buchstabenNr, int spielerAmZug)
    {
        if (ClientRpc(nameof(RpcBuchstabe), buchstabenNr, spielerAmZug)) return;
        LevelManagerGalgenSpiel levelManager = LevelManagerGalgenSpiel.MeineInstanz;
        levelManager.GedrueckterBuchstabeVonServerErhalten(buchstabenNr);
        if (levelManager.rundeZuEnde) return;
        if (IchBinAmZug(spielerAmZug))
        {
            levelManager.RatenStarten();
        }
        else
        {
            levelManager.IchBinGeradeNichtDran();
        }
    }

    static bool IchBinAmZug(int spielerNr)
    {
        return GameManager.MeineInstanz.GetSpielerListe()[spielerNr].mirrorPlayerGO == GameManager.MeineInstanz.GetMeinMirrorPlayerGO();
    }
    #endregion
}
