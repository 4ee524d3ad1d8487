/*
 * One entry in the list of open Steam lobbies: once lobbyID and lobbyName are set, SetLobbyDaten
 * shows the name and the join button passes the ID to MeinSteam.
 */
using UnityEngine;
using Steamworks;
using TMPro;

public class EintragOffeneSpiele : MonoBehaviour
{
    [SerializeField] private GameObject spielBeitretenBTN;

    public CSteamID lobbyID;    
    public string lobbyName;
    public TextMeshProUGUI lobbyNameText;
    
    public void SetLobbyDaten()
    {
        // An empty name gets placeholder text, so the row never shows blank.
        if(lobbyName == "")
        {
            lobbyNameText.text = "kein LobbyName";
        }
        else
        {
            lobbyNameText.text = lobbyName;
        }
    }

    public void LobbyBeitreten()    // Button
    {
        UISteuerung.MeineInstanz.SetHinweisText("Ich versuche dieser Lobby beizutreten:" + lobbyID.ToString() );
        MeinSteam.MeineInstanz.LobbyBeitreten(lobbyID);       
    }
}
