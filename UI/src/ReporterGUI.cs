/*
 * Forwards each Unity OnGUI call to the Reporter component that Awake found on the same
 * GameObject.
 */
using UnityEngine;

public class ReporterGUI : MonoBehaviour
{
	void Awake()
	{
		this.reporter = base.gameObject.GetComponent<Reporter>();
	}

	void OnGUI()
	{
		this.reporter.OnGUIDraw();
	}

	private Reporter reporter;
}
