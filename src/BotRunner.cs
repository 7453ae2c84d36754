using UnityEngine;

/// <summary>
/// Empty component with no behaviour.
/// </summary>
public class BotRunner : MonoBehaviour {

    public BotRunner()
    {
        
    }

    void Start () 
    {
        
    }
	
    void Update () 
    {
            
    }
}
