/*
 * Lets the player pick an avatar: choice 0 loads a gallery picture into Modules as the player's
 * own, and other choices store their index. Either way, Mark shows only this choice's first child
 * among its siblings.
 */
using UnityEngine;

public class AvatarChoose : MonoBehaviour
{
    // 0 is the player's own picture from the gallery; the others are built-in avatars, 1-based.
    public int indexAvatar;

    public void OnClick()
    {
        if (indexAvatar == 0)
        {
            NativeGallery.GetImageFromGallery(delegate (string path)
            {
                Texture2D picture = NativeGallery.LoadImageAtPath(path);
                // If the picture does not load, the earlier avatar and mark stay.
                if (picture == null)
                {
                    return;
                }
                Modules.imageAvatar = picture;
                Modules.useMyAvatar = 1;
                Mark();
            });
            return;
        }
        Modules.indexAvatar = indexAvatar;
        Modules.useMyAvatar = 0;
        Mark();
    }
    void Mark()
    {
        foreach (Transform child in transform.parent)
        {
            child.GetChild(0).gameObject.SetActive(child == transform);
        }
    }
}
