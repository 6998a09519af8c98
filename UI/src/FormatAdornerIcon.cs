/*
 * Puts a fixed two-character string into the attached Text when it starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class FormatAdornerIcon : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Text icon = GetComponent<Text>();
        icon.text = "\xf037 \xf038";
	}
	
	void Update () {
	}
}
