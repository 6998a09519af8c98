/*
 * Receives connection and disconnection callbacks carrying a string and only logs them; Start and
 * Update do nothing.
 */
using UnityEngine;

public class NetworkConnectivityPluginCallbackReceiver : MonoBehaviour
{
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void OnConnected(string data)
	{
		Debug.Log("NetworkConnectivityPluginCallbackReceiver.OnConnected: " + data);
	}
	
	public void OnDisconnected(string data)
	{
		Debug.Log("NetworkConnectivityPluginCallbackReceiver.OnDisconnected: " + data);
	}
}
