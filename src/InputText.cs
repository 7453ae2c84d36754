/*
 * Wraps an NGUI UIInput field: releasing Return reselects it, submitting colours the label red or
 * black by the text rules, and IsValida requires valid, edited text.
 */
using UnityEngine;

public class InputText : MonoBehaviour {
	
	private UIInput mInput; //controla el texto que se aporta en el componente label
	private bool mIgnoreNextEnter;
	public bool fillWithDummyData = false;
	private float ultimoTime = 0f;
	private bool bloqueado = false;
	private bool cadenaCambiada = false;
	private bool cadenaValida = true;
	private string textoPendiente = string.Empty;
	
	void Awake(){
		mInput = GetComponent<UIInput>();
		// Text passed to SetText before Awake waits in textoPendiente and is applied here.
		mInput.text = textoPendiente;
	}
	
	void Update () {
		if (Input.GetKeyUp (KeyCode.Return) && bloqueado == false) {
			if (!mIgnoreNextEnter && !mInput.selected) mInput.selected = true;
			// OnSubmit sets mIgnoreNextEnter so the Return release after a submit does not select
			// the field again.
			mIgnoreNextEnter = false;
		}
	}
	
	void OnSubmit(){
		string text = NGUITools.StripSymbols(mInput.text);
		if (!string.IsNullOrEmpty(text)){ 
			if(!CadenaValida(text)){
				mInput.label.color = Color.red;
			}
			else{
				mInput.label.color = Color.black;

			}
			
			mInput.selected = false;
			
			ultimoTime = Time.time;
		}
		mIgnoreNextEnter = true;
	}
	
	public void SetText(string texto){
		if (mInput != null) {mInput.text = texto;}
		else {textoPendiente = texto;}
	}
	
	public void SetBloqueado(bool b){
		bloqueado = b;
	}
	
	public string GetText(){
		return mInput.text;
	}
		
	private bool CadenaValida (string text){
		if (text.Trim() == string.Empty || 
		    text.Contains("_") ||
		    text.Contains("www.") ||
		    text.Contains(".com") ||
		    text.Contains(".net") ||
		    text.Contains(".es") ||
		    text.Contains(".org") ||
		    text.Contains(";") ||
		    text.Contains(":") ||
		    text.Contains("http") ||
		    text.Length > 15){
			return false;
		}
		return true;
	}
	
	private bool CadenaCambiada(){
		// textoPendiente holds the text set before Awake, or empty, so unedited starting text
		// fails IsValida.
		return mInput.text != textoPendiente;
	}
	
	public bool IsValida(){
		bool valida = CadenaValida(mInput.text) && CadenaCambiada();
		if(valida == false){
			mInput.label.color = Color.red; //pintar el campo si no esta completado
		}
		
		return valida;
	}
}
