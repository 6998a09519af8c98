/*
 * Plays numbered sound clips from Resources and clips the user recorded, looked up by name, and
 * returns the AudioSource that ends up playing. Names that parse as integers are range-checked and
 * loaded once into a cache. Any other name is handed to MicrophoneController for a recorded clip.
 * PlaySound and GetSoundLength both resolve clips through GetAudioClipFromString, so they share
 * the cache.
 */
using System;
using System.Collections.Generic;
using UI;
using UI.RobotTest.Borrowed_C__LEGOTracking_TestApplication;
using UnityEngine;
using Utils;
using Debug = UnityEngine.Debug;

namespace Managers
{
    public class AudioManager : Manager, IAudioManager
    {
       
        
        #region init
        public override void Initialize()
        {

        }

        /// <summary>
        /// Cache keyed by the validated name. Whatever Resources.Load returns is stored, including
        /// null when no asset exists, so each name is loaded at most once per manager.
        /// </summary>
        private Dictionary<string, AudioClip> loadedClips = new Dictionary<string, AudioClip>();

        #endregion
        
        /// <summary>
        /// Returns the name unchanged when it is an integer from Consts.FirstSoundName to
        /// Consts.LastSoundName inclusive. Otherwise it logs a warning and returns an empty string.
        /// </summary>
        private string ValidateSoundName(string sound)
        {
            int soundNum;
            if (!int.TryParse(sound, out soundNum) && !System.Text.RegularExpressions.Regex.IsMatch(sound, "@[A-Z]"))
            {
                Debug.LogWarning(string.Format("Trying to play sound {0}, but input string was not valid", sound));
                return "";
            }

            if (soundNum < Consts.FirstSoundName || soundNum > Consts.LastSoundName)
            {
                Debug.LogWarning(string.Format("Trying to play sound {0}, but input number was not between 1 and 21", soundNum));
                return "";
            }
            return sound;
        }

        public AudioSource PlaySound(string sound)
        {
            ExtDebug.Log("Trying to play sound named: "+ sound);
            AudioClip clip = GetAudioClipFromString(sound);

            if(clip == null)
            {
                ExtDebug.Log(String.Format("Trying to play sound {0}, but could not find audio clip", sound));
                return null;
            }

          

            ExtDebug.Log("soundclip length : "+clip.length);

            
            // PlayClipAtPoint creates its own temporary AudioSource and gives back no handle to
            // it, which is why the search below is needed.
            AudioSource.PlayClipAtPoint(clip, Vector3.zero);

            // we need a reference to the audiosource - so iterate over all audiosources
            // that are being played, and see if any of them correspond to the clip here.
            AudioSource[] allAudiosources = FindObjectsOfType<AudioSource>();
            for(int i=0;i<allAudiosources.Length;i++)
            {
                // The first source found that is playing this clip is chosen. It gets an
                // AudioSourceListener before being returned. If no source matches, the method
                // falls through and returns null.
                if(allAudiosources[i].isPlaying && allAudiosources[i].clip == clip)
                {
                    Debug.Log("We are returning an audiosource");

                    allAudiosources[i].gameObject.AddComponent<AudioSourceListener>();
                    return allAudiosources[i];
                }  
            }

            return null;
        }

        public float GetSoundLength(string sound)
        {
            AudioClip clip = GetAudioClipFromString(sound);
            if(clip != null)
            {
                return clip.length;
            }

            // Zero seconds when the name resolves to no clip.
            return 0;
        }


        private AudioClip GetAudioClipFromString(string sound)
        {
            int soundNum;
            if (!int.TryParse(sound, out soundNum))
            {
                ExtDebug.Log("Sound should be a letter: "+sound);
                // Recorded clips skip validation and are not put in the cache.
                return MicrophoneController.Instance.GetUserRecordedClipCroppedForPlayback(sound);
                
            }
            ExtDebug.Log("Sound should be a number: " + sound);
            sound = ValidateSoundName(sound);

            if (!loadedClips.ContainsKey(sound))
            {
                // For example, a name of "7" loads the asset at "Sounds/7".
                loadedClips.Add(sound,  Resources.Load<AudioClip>(string.Format("Sounds/{0}", sound)));
            }

            return loadedClips[sound];
        }

    }
}
