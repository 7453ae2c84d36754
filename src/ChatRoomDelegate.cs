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
		case 1:
			numConversor = RunnerManager.instance.conversorPosiciones[numJugador];
			break;
		case 2:
			numConversor = FitnessManager.instance.conversorPosiciones[numJugador];
			break;
		case 3:
			numConversor = BalanceManager.instance.conversorPosiciones[numJugador];
			break;
		case 4:
			numConversor = RopeManager.instance.conversorPosiciones[numJugador];
			break;
		case 5:
			numConversor = ClassRoomManager.instance.conversorPosiciones[numJugador];
			break;
		case 6:
			numConversor = FactoryManager.instance.conversorPosiciones[numJugador];
			break;
		case 7:
			numConversor = KitchenManager.instance.conversorPosiciones[numJugador];
			break;
		case 8:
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

		textList.Add(colorCabecera + GamePlayGui.instance.nicksLabels[numConversor].text + ":");
		textList.Add("[FFFFFF]" + texto);

		chat.NewMessage();
	}
}
