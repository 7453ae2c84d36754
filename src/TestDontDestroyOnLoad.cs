/*
 * Keeps this object alive across scene loads, starting in Awake.
 */
using UnityEngine;

public class TestDontDestroyOnLoad : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
