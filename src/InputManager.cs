/*
 * Polls touch and accelerometer input every frame in Update and keeps the results in static
 * fields, which other code reads through the static getters. Only the first touch is tracked. Each
 * new touch records its start time and position. The first movement after a short delay fixes an
 * up or down gesture for that touch. When the touch is gone, the pressed and gesture state is
 * cleared.
 */
using UnityEngine;

public class InputManager : MonoBehaviour {

	//Clases
	enum InputPhase{Began,Moved,Stationary,Ended,Used};

	//Variables
	private const float tiempoGestoAceptado = 0.01f;
	private static int contadorPulsadosGeneral = 0;
	private static bool pulsado = false; //false
	private static float tiempoHoldPulsado = 0;
	private static float tiempoInicioPulsado = 0;
	private static Vector2 posicionInicialPulsado;
	private static Vector2 posicionActualPulsado;
	private static Vector2 posicionActualAnteriorPulsado;
	private static Vector2 deltaPosition;
	
	private static bool gestoDefinido = false;
	private static bool gestoHaciaArriba = false; //false
	private static bool gestoHaciaAbajo = false; //false
	
	private static float aceleracionY = 0;
	private static float aceleracionX = 0;
	static InputPhase fase = InputPhase.Began;
	
	void Update () {
		aceleracionY = Input.acceleration.y;
		// X is negated, so GetAcelerometerX has the opposite sign of the device reading.
		aceleracionX = -Input.acceleration.x;

		
		// A new touch resets both positions and the gesture and bumps the counter, so MismoGesto
		// can tell whether a stored index still refers to this touch.
		if (Input.touchCount>0 && Input.touches [0].phase == TouchPhase.Began) { // Began
			tiempoInicioPulsado = Time.time;
			contadorPulsadosGeneral++;
			
			posicionInicialPulsado = Input.touches [0].position;
			posicionActualPulsado = Input.touches [0].position;
			posicionActualAnteriorPulsado = posicionActualPulsado;
			
			pulsado = true;
			fase = InputPhase.Began;
			gestoHaciaArriba = false;
			gestoHaciaAbajo = false;
			gestoDefinido = false;
		} else if (Input.touchCount>0) {// Stationary Moved Ended
			// Stationary frames also copy the position here, so the up or down test compares only
			// the last two frames, not the start of the touch.
			posicionActualAnteriorPulsado = posicionActualPulsado; //guarda la ultima posicion relevante (para saber si sube o baja)
			posicionActualPulsado = Input.touches [0].position;

			if (Input.touches [0].phase == TouchPhase.Moved) {
				fase = InputPhase.Moved;
				
				// The direction is chosen once per touch; once gestoDefinido is set, later
				// movement in the same touch leaves it unchanged.
				if(!gestoDefinido && (Time.time - tiempoInicioPulsado > tiempoGestoAceptado)){
					//El gesto es arriba si la ultima posicionActualAnteriorPulsado esta debajo de la posicionActualPulsado ACTUAL
					gestoHaciaArriba = posicionActualAnteriorPulsado.y < posicionActualPulsado.y;
					// Equal heights count as downward: previous y 100 and current y 100 gives
					// down, while 100 then 140 gives up.
					gestoHaciaAbajo = !gestoHaciaArriba;
					gestoDefinido = true;
				
					Debug.Log ("Gesto hacia Arriba "+gestoHaciaArriba+" -- Gesto hacia Abajo "+gestoHaciaAbajo);
				}
			}
			else if (Input.touches [0].phase == TouchPhase.Stationary) {
				fase = InputPhase.Stationary;
			} else{
				posicionActualPulsado = Input.touches [0].position;
				fase = InputPhase.Ended;
				// Canceled touches also end up in this branch; the hold time is skipped while the
				// start time is still 0.
				if(tiempoInicioPulsado!=0){
					tiempoHoldPulsado = Time.time - tiempoInicioPulsado;
				}
			}
			
			deltaPosition = posicionActualPulsado - posicionActualAnteriorPulsado;
		} else if(contadorPulsadosGeneral!=0 && fase == InputPhase.Ended){
			fase = InputPhase.Used;
			pulsado = false;
			
			gestoHaciaArriba = false;
			gestoHaciaAbajo = false;
			gestoDefinido = false;
		}
	}
	
	private InputPhase EquivState(TouchPhase phase){
		if (phase == TouchPhase.Began) {
			return InputPhase.Began;
		} else if (phase == TouchPhase.Moved) {
			return InputPhase.Moved;
		} else if (phase == TouchPhase.Stationary) {
			return InputPhase.Stationary;
		}else if (phase == TouchPhase.Ended) {
			return InputPhase.Ended;
		} else {
			return InputPhase.Ended;//si es Canceled devuelvo Ended
		}
	}
	
	public static float GetAcelerometerX(){ 
		return aceleracionX;
	}
	public static float GetAcelerometerY(){
		return aceleracionY;
	}
	public static bool GetPulsado(){
		return pulsado;
	}	
	public static bool GetGestoArriba(){
		return gestoHaciaArriba;
	}	
	public static bool GetGestoAbajo(){
		return gestoHaciaAbajo;
	}
	public static bool MismoGesto(int num){
		return (num == contadorPulsadosGeneral);
	}
	public static int GetIndiceGesto(){
		return contadorPulsadosGeneral;
	}
	/// <summary>
	/// Only the direction flags are cleared; gestoDefinido stays set, so Update picks no new
	/// direction until the next touch begins.
	/// </summary>
	public static void ResetPulsados(){
		gestoHaciaArriba = false;
		gestoHaciaAbajo = false;
	}
	public static void SetGesto(bool salta){
		gestoHaciaArriba = salta;
		gestoHaciaAbajo = !salta;
	}
	public static void SetPulsado(bool pulsa) {
		pulsado = pulsa;
	}
}
