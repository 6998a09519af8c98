/*
 * Sets a language button's label text and loads its flag sprite, keyed by the language ISO code.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageButton : MonoBehaviour
{

	public Text Text;
	public Button Button;
	public Image Background;
    public Image Flag;

	public void Init(string nameToSet, string languageISOCode) {
		Text.text = nameToSet;
        Flag.sprite = ApplicationSpriteManager.Instance.Load(languageISOCode);
	}
}
