using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads the privacy and cookie icons by sprite name when the about panel starts.
/// </summary>
public class AboutIconLoader : MonoBehaviour
{

	public Image PrivacyIcon;
	public Image CookieIcon;

    // Start is called before the first frame update
    void Start()
    {
		PrivacyIcon.sprite = ApplicationSpriteManager.Instance.Load("lobbyprivacypolicy");
		CookieIcon.sprite = ApplicationSpriteManager.Instance.Load("lobbycookiepolicy");
	}

    
}
