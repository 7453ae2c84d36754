using UnityEngine;

/// <summary>
/// Checked means not muted; audio picks sound effects when true, music when false.
/// </summary>
public class CheckboxAudioMusica : MonoBehaviour {
	public UISprite imagen;
	public bool audio;
	
	private bool check = true;
	//No llamar al método IsCheckBox desde otro script en el start, porque por defecto está a true y asi no puedo recuperar bien el dato

	public bool IsCheckBox(){
		return check;
	}

	void Start () {
		if(audio == true){
			if(AudioManager.GetMuteAudio() == false){
				imagen.spriteName = "check";
				check = true;
			}
			else{
				imagen.spriteName = "casilla_check";
				check = false;
			}
		}
		else{
			if(AudioManager.GetMuteMusica() == false){
				imagen.spriteName = "check";
				check = true;
			}
			else{
				imagen.spriteName = "casilla_check";
				check = false;
			}
		}
	}

	public void PulsarCheckBox(){
		// The state flips before saving, so the stored value follows the new state: 1 means muted,
		// 0 means playing.
		check = !check;
		if(check == true){
			imagen.spriteName = "check";
			if(audio == true){
				PlayerPrefs.SetInt("audio", 0);
				AudioManager.SetMuteAudio(false);
			}
			else{
				PlayerPrefs.SetInt("musica", 0);
				AudioManager.SetMuteMusica(false);
			}
		}
		else{
			imagen.spriteName = "casilla_check";
			if(audio == true){
				PlayerPrefs.SetInt("audio", 1);
				AudioManager.SetMuteAudio(true);
			}
			else{
				PlayerPrefs.SetInt("musica", 1);
				AudioManager.SetMuteMusica(true);
			}
		}
	}

	/// <summary>
	/// NGUI sends OnClick to this object when it is clicked.
	/// </summary>
	public void OnClick(){
		PulsarCheckBox();
	}
}
