/*
 * Drives an in-game chat panel: Enter focuses the input, OnSubmit shows the line locally and sends
 * it by Photon RPC to the other players, and OnChatPress slides the panel in or out by swapping
 * one TweenPosition's endpoints. NewMessage makes the arrow sprite blink until the panel is
 * opened.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(UIInput))]
public class ChatRoom : MonoBehaviour {
	public UIAnchor anchorPosition;
	public TweenPosition tweenPosition;
	public UITextList textList;
	public UISprite flecha;
	public Color colorConMensajes;
	public UIInput mInput;
	public ChatRoomDelegate chatDelegate;
	
	public bool fillWithDummyData = false;
	bool mIgnoreNextEnter = false;

	GamePlayGui gpGui;

	public int escenario;

	public float ultimoTimeChat; 

	private Vector3 posOri, posDesti;

	private bool visible;

	private bool mensajesSinLeer;

	void Awake(){
		posOri = tweenPosition.from;
		posDesti = tweenPosition.to;

		StartCoroutine(PostAwake());
	}

	/// <summary>
	/// Waits a frame, turns off the anchor through desactivar, waits another, then shifts the panel
	/// 400 units left as the hidden spot; the shown spot is 400 right of that. Example: anchored x
	/// 100 gives hidden x -300 and shown x 100.
	/// </summary>
	private IEnumerator PostAwake(){
		yield return 0;
		anchorPosition.desactivar = true;
		yield return 0;
		anchorPosition.transform.localPosition = 
			new Vector3(anchorPosition.transform.localPosition.x - 400, anchorPosition.transform.localPosition.y, 
			            anchorPosition.transform.localPosition.z);
		posOri = anchorPosition.transform.localPosition;
		tweenPosition.to = posDesti = new Vector3(anchorPosition.transform.localPosition.x + 400, anchorPosition.transform.localPosition.y,
			            anchorPosition.transform.localPosition.z);
	}
	
	// Use this for initialization
	void Start () {
		gpGui = GamePlayGui.instance;
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyUp(KeyCode.Return)) {
			if (!mIgnoreNextEnter && !mInput.selected) {	
				mInput.selected = true;				
			}			
			mIgnoreNextEnter = false;
		}
	}
	
	void OnSubmit () {
		if (textList != null) {
			string text = NGUITools.StripSymbols(mInput.text);
			if (!string.IsNullOrEmpty(text)){
				// Allows at most one message per 0.6 seconds; a faster one is dropped with a local
				// warning.
				if (Time.time - ultimoTimeChat > 0.6f) {
					textList.Add("[48abff]"+gpGui.nicksLabels[0].text + ":");
					textList.Add("[FFFFFF]" + text);
					mInput.text = string.Empty;
					mInput.selected = false;
					ultimoTimeChat = Time.time; 
					chatDelegate.photonView.RPC("SendTextChat", PhotonTargets.Others, text, NetworkManager.numJugadorRoom - 1);	
				} else {
					textList.Add("< Spamer, try again >");					
					mInput.text = string.Empty;
					mInput.selected = false;
				}
			}
		}
		// Set on every submit so Update's next Enter key-up does not reselect the field.
		mIgnoreNextEnter = true;
	}

	void OnChatPress() {
		if (visible) {
			visible = !visible;
			tweenPosition.from = posDesti;
			tweenPosition.to = posOri;
			tweenPosition.Reset();
			tweenPosition.Play(true);
		} else {
			visible = !visible;
			tweenPosition.from = posOri;
			tweenPosition.to = posDesti;
			tweenPosition.Reset();
			tweenPosition.Play(true);
			mensajesSinLeer = false;
		}
	}

	public void NewMessage() {
		// Returns early when already blinking or when the panel is open, so a running blink is not
		// started twice.
		if (mensajesSinLeer || visible) { return; }

		mensajesSinLeer = true;
		StartCoroutine(ParpadeoFlecha());
	}

	private IEnumerator ParpadeoFlecha() {
		Color colIni = new Color(1, 1, 1, 1);
		Color colTo = colorConMensajes;
		float time = 0;

		while(mensajesSinLeer) {
			time += Time.deltaTime;
			flecha.color = Color.Lerp(colIni, colTo, time);
			yield return 0;
			// time climbs by deltaTime and after one second the endpoints swap, so the arrow fades
			// from white to colorConMensajes and back each second until opening the panel clears
			// mensajesSinLeer.
			if (time >= 1) { 
				Color aux = colTo;
				colTo = colIni;
				colIni = aux;
				time = 0;
			}
		}

		flecha.color = new Color(1,1,1,1);
	}
}
