using Messaging;
using UnityEngine;

/// <summary>
/// Turns off the volume of the AudioSource component when "Stop button" has been pressed
/// </summary>
public class AudioSourceListener : MonoBehaviour
{
    void Awake()
    {
        AddListeners();
    }

    void AddListeners()
    {
        NotificationCenter.Instance.ExecutionWasStopped += ExecutionWasStopped;
    }

    // Stops the user's recording by setting volume to 0. If we are stopping a Sound.Playrrecord block in the
    // middle of a recording, the recording aborts and the AudioSource is destroyed
    void ExecutionWasStopped(object sender, System.EventArgs args)
    {
        AudioSource source = GetComponent<AudioSource>();
        if (source)
        {
            source.volume = 0;
        }
        // The whole game object is destroyed as well, so any recording playing from it stops.
        Destroy(gameObject);
    }
    void OnDestroy()
    {
        // Unsubscribing here stops the singleton notification centre from calling back into a
        // destroyed object.
        NotificationCenter.Instance.ExecutionWasStopped -= ExecutionWasStopped;
    }
}
