using UnityEngine;

/// <summary>
/// Holds no state, and the constructor does nothing.
/// </summary>
public class Lenguajes {
	
	public Lenguajes() {}
}
