using UnityEngine;

public class MovimientoCamara : MonoBehaviour
{
    public MovimientoCamara()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
