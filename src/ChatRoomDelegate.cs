/*
 * Shows chat messages in a text list, each headed by the sender's nick in a color picked from
 * their position slot. SendTextChat, marked as an RPC, maps the player number to a slot through
 * the current mini-game manager's conversorPosiciones, picks a header color from that slot, and
 * adds the header and the message as two entries before notifying the chat. Awake also moves the
 * view to its local origin after a short delay.
 */
using UnityEngine;
using System.Collections;

public class ChatRoomDelegate : MonoBehaviour {
	public UITextList textList;
	public ChatRoom chat;
	public GameObject vista;

	public PhotonView photonView;

	void Awake(){
		photonView = GetComponent<PhotonView>();
		StartCoroutine(VisualizarChat());
	}

	/// <summary>
	/// Runs about 0.1 seconds after Awake, not on the same frame.
	/// </summary>
	IEnumerator VisualizarChat(){
		yield return new WaitForSeconds(0.1f);
		vista.transform.localPosition = Vector3.zero;
	}

	[RPC]
	public void SendTextChat(string texto, int numJugador) {
		string colorCabecera = string.Empty;
		int numConversor = 0;
		// An unknown mini-game number leaves the slot at 0.
		switch(GamePlayGui.instance.numMiniJuego) {
		case (int)Game.Runner:
			numConversor = RunnerManager.instance.conversorPosiciones[numJugador];
			break;
		case (int)Game.Fitness:
			numConversor = FitnessManager.instance.conversorPosiciones[numJugador];
			break;
		case (int)Game.Balance:
			numConversor = BalanceManager.instance.conversorPosiciones[numJugador];
			break;
		case (int)Game.Rope:
			numConversor = RopeManager.instance.conversorPosiciones[numJugador];
			break;
		case (int)Game.Classroom:
			numConversor = ClassRoomManager.instance.conversorPosiciones[numJugador];
			break;
		case (int)Game.Factory:
			numConversor = FactoryManager.instance.conversorPosiciones[numJugador];
			break;
		case (int)Game.Kitchen:
			numConversor = KitchenManager.instance.conversorPosiciones[numJugador];
			break;
		case (int)Game.LumberJack:
			numConversor = LumberJackManager.instance.conversorPosiciones[numJugador];
			break;
		}

		switch(numConversor) {
		case 0:
			colorCabecera = "[48abff]";
			break;
		case 1:
			colorCabecera = "[ff2b2b]";
			break;
		case 2:
			colorCabecera = "[60ff50]";
			break;
		case 3:
			colorCabecera = "[ffeb33]";
			break;
		// Slots above 3 reuse the first color, but nicksLabels must still have that index.
		default:
			colorCabecera = "[48abff]"; 
			break;
		}

		// The bracketed color prefix tints only the header, and "[FFFFFF]" puts the message text
		// back to white.
		textList.Add(colorCabecera + GamePlayGui.instance.nicksLabels[numConversor].text + ":");
		textList.Add("[FFFFFF]" + texto);

		chat.NewMessage();
	}
}
