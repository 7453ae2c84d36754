using UnityEngine;

public class TestDontDestroyOnLoad : MonoBehaviour
{
    public TestDontDestroyOnLoad()
    {
    }

    private void Awake()
    {
        // Keeps this object alive when a new scene loads.
        Object.DontDestroyOnLoad(base.gameObject);
    }
}
