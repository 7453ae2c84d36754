using UnityEngine;

public class OnClickLoadSomething : MonoBehaviour
{
    public ResourceTypeOption ResourceTypeToLoad;
    public string ResourceToLoad;

    public OnClickLoadSomething()
    {
    }

    public void OnClick()
    {
        // Only Scene and Web are handled; ResourceToLoad is a scene name for Scene and a URL for
        // Web.
        if (this.ResourceTypeToLoad == ResourceTypeOption.Scene)
        {
            Application.LoadLevel(this.ResourceToLoad);
        }
        else if (this.ResourceTypeToLoad == ResourceTypeOption.Web)
        {
            Application.OpenURL(this.ResourceToLoad);
        }
    }

    public enum ResourceTypeOption : byte
    {
        Scene = 0,
        Web = 1
    }
}
