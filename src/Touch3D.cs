using UnityEngine;

public class Touch3D : MonoBehaviour
{
    public AudioClip sonidoTouch;
    public string strAnimation = string.Empty;

    public Touch3D()
    {
    }

    private void OnClick()
    {
        AudioManager.instance.PlayOneShot(this.sonidoTouch);
        // While anim_saco plays, crossfades to the clip named strAnimation plus "1".
        if (base.animation.IsPlaying("anim_saco"))
        {
            base.animation.CrossFade(this.strAnimation + "1");
        }
        else
        {
            base.animation.CrossFade(this.strAnimation);
        }
    }
}
