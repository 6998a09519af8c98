/*
 * At Start, fills Image with the resolution-matched sprite named by ImageName.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageResolutionLoader : MonoBehaviour
{
    public string ImageName;

    public Image Image;

    void Start()
    {
        Image.sprite = ApplicationSpriteManager.Instance.Load(ImageName);
    }
}
