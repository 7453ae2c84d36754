/*
 * Holds one static flag, ocupado, shared by all code and false at start.
 */
using UnityEngine;

public class CallsManager : MonoBehaviour {

	public static bool ocupado = false;

}
