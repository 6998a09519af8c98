/*
 * Describes a microphone model fed volume readings as integers, sample arrays or single values,
 * reporting a computed volume and recorded clip timing.
 */
using UnityEngine;

namespace Model 
{
	public interface IMicrophoneModel
	{
		void AddVolumeMeasurement (int value);
		int CalculateVolume ();
		float RecordedClipBeginTime { get;set; }
		float RecordedClipEndTime { get;set; }
		int UserRecordingLength { get;set; }
		void CalculateVolumeFromSamples (float[] samples);
		void CalculateVolumeFromValue (float volumeValue);
	}
}
