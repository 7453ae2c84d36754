/*
 * On click, loads the scene named by ResourceToLoad or opens it as a web address, whichever
 * ResourceTypeToLoad selects.
 */
using UnityEngine;

public class OnClickLoadSomething : MonoBehaviour
{
    public ResourceTypeOption ResourceTypeToLoad;
    public string ResourceToLoad;

    public void OnClick()
    {
        if (ResourceTypeToLoad == ResourceTypeOption.Scene)
        {
            Application.LoadLevel(ResourceToLoad);
        }
        else if (ResourceTypeToLoad == ResourceTypeOption.Web)
        {
            Application.OpenURL(ResourceToLoad);
        }
    }

    public enum ResourceTypeOption : byte
    {
        Scene = 0,
        Web = 1
    }
}
