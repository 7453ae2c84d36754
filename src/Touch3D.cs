/*
 * On click, plays sonidoTouch and cross-fades to strAnimation, or to strAnimation with "1"
 * appended while anim_saco is playing.
 */
using UnityEngine;

public class Touch3D : MonoBehaviour
{
    public AudioClip sonidoTouch;
    public string strAnimation = string.Empty;

    private void OnClick()
    {
        AudioManager.instance.PlayOneShot(sonidoTouch);
        if (animation.IsPlaying("anim_saco"))
        {
            animation.CrossFade(strAnimation + "1");
        }
        else
        {
            animation.CrossFade(strAnimation);
        }
    }
}
