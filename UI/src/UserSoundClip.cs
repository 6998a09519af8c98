using System;
using UnityEngine;

/// <summary>
/// MonoBehavior that holds a user recording
/// </summary>
public class UserSoundClip : MonoBehaviour
{
    public Guid projectID;
    /// <summary>
    /// AudioClip file path ex. "UserClip_2", letter: "C"
    /// </summary>
    public string fileName;

    public AudioClip audioClip;
    public string letterIndex;
    /// <summary>
    /// Corresponding integer to values in letterIndex
    /// </summary>
    public int index;
    public float beginTime;
    public float endTime;

    // range: -1.0f to 1.0f
    public float[] AudioData;

    public void Initialize(string fileName, AudioClip ac, float[] samples)
    {
        this.fileName = fileName;
        this.audioClip = ac;
        this.audioClip.name = fileName;
        projectID = Managers.AppManager.Instance.CurrentProjectID;
        // The name must start with the "UserClip_" prefix; the number after it becomes the index,
        // and if it is not a number an exception is thrown.
        if (!int.TryParse(this.fileName.Substring("UserClip_".Length), out this.index))
        {
            throw new System.Exception("Invalid file name: " + fileName);
        }

        // Index 0 maps to "A", 1 to "B", and so on; 65 is the code of 'A'.
        this.letterIndex = ((char)(index + 65)).ToString();

        this.AudioData = samples;
        // The play range defaults to the first 6 seconds.
        this.CropClip(0, UI.Consts.UserRecordingLength);
    }

    /// <summary>
    /// Stores the bounds for a recording's Audioclip
    /// </summary>
    /// <param name="begin">Sample position to begin playing in a track, specified in seconds</param>
    /// <param name="end">Sample position to end playing in a track, specified in seconds</param>
    public void CropClip(float begin, float end)
    {
        beginTime = begin;
        endTime = end;
    }
}
