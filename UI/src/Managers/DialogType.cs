/*
 * Lists the dialog kinds; None is value 0, the default.
 */
using UI; 
using Model; 
using Package; 
using Hardware; 
using UnityEngine;
using Newtonsoft.Json;

namespace Managers
{
	public enum DialogType
	{
		None,
		SoundRecording,
		CapturePreview,
        NewSmartHubRename
    }
}
