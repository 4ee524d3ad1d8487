/*
 * Toggles a friend-list entry in or out of the list of players to invite when it is pressed. Added
 * entries turn green and removed ones turn white. The invite button is enabled only while that
 * list holds at least one player. Awake looks the button up by name and disables it. Each press
 * reads the entry's index from its parent's name, gets the friend's ID from MeinSteam and updates
 * the invite list there.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClickAufEintragFreundesliste : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	[SerializeField]
	GameObject btnEinladungSenden;
    
	void Awake()
	{
        btnEinladungSenden = GameObject.Find("EinladenButton");
        if(btnEinladungSenden != null)
            btnEinladungSenden.GetComponent<Button>().interactable = false;

	}

    public void OnPointerDown(PointerEventData eventData)
    {
		if (eventData.pointerEnter == null )
		return; 

		int NrInList;
		// If the parent's name is not a number, TryParse leaves NrInList at 0, so index 0 is
		// looked up.
		int.TryParse(eventData.pointerEnter.transform.parent.name, out NrInList);

		 Steamworks.CSteamID freundID = MeinSteam.MeineInstanz.GetFreundIDAnhandIndex(NrInList);
		


		 // Only a press that lands on the text object itself toggles the friend; a press on any
		 // other child of the entry only logs.
		 if (eventData.pointerEnter.transform.TryGetComponent(out TMPro.TextMeshProUGUI textMeshPro))
		 {
			Debug.Log("NR Index=" + NrInList + " Klick auf:" + textMeshPro.text);
			if (MeinSteam.MeineInstanz.IstSpielerInListeEinzuladenderSpieler(freundID)) {
					MeinSteam.MeineInstanz.DeleteEinenSpielerAusListeEinzuladenderSpielerLoeschen(freundID);
					textMeshPro.color = Color.white;
				}
			else
			{
					MeinSteam.MeineInstanz.AddEinNeuerEinzuladenderSpieler(freundID);
					textMeshPro.color = Color.green;
				}

				// The button state is worked out again after every toggle, so removing the last
				// invitee disables it again.
				if (btnEinladungSenden != null)
				{
					if (MeinSteam.MeineInstanz.GetAnzahlEinzuladendeSpieler() > 0)
						btnEinladungSenden.GetComponent<Button>().interactable = true;
					else
						btnEinladungSenden.GetComponent<Button>().interactable = false;
				}
			
		}
        else
            Debug.Log("Nicht auf den Namen, sondern wahrscheinlich auf das Zeichen davor geklickt");



	}

    public void OnPointerUp(PointerEventData eventData)
    {
	}


	private void PruefenObNameInMitspielerListe()
	{
	}
}
