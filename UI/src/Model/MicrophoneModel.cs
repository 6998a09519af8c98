/*
 * Converts microphone amplitude to a sound level and averages the latest levels in a small window.
 */
using System.Collections.Generic;
using Managers;
using System;
using UI;

namespace Model
{
	public class MicrophoneModel : IMicrophoneModel {

		int IMicrophoneModel.UserRecordingLength { get { return Consts.UserRecordingLength; } set { } }
		float IMicrophoneModel.RecordedClipBeginTime { get; set; }
		private float recordedClipEndTime = 6f;
		float IMicrophoneModel.RecordedClipEndTime{ get{ return recordedClipEndTime; } set{ recordedClipEndTime = value; }}

		private Queue<int> volumeMeasures = new Queue<int>();


		public void AddVolumeMeasurement(int value) {
			
			// Count is compared with 1.25, so the oldest entry is dropped once two are held, and
			// the window keeps at most two.
			if (volumeMeasures.Count > 1.25f) {
				volumeMeasures.Dequeue ();
			}
			volumeMeasures.Enqueue (value);
		}

		public int CalculateVolume() {
			var volume = 0f;
			foreach (var value in volumeMeasures) {
				// Averages with truncation: 3 and 4 give 3.5, returned as 3. An empty queue gives
				// 0.
				volume += (float)value / volumeMeasures.Count;
			}
			return (int)volume;
		}


		void IMicrophoneModel.CalculateVolumeFromSamples (float[] samples){

			var maxVolume = float.MinValue;
			
			for (var i = 0; i < samples.Length; i++) {
				var sampleValue = samples [i];
				if (sampleValue > maxVolume)
					maxVolume = sampleValue;
			}

			// An amplitude of 0.1 gives -20 dB. An empty array leaves maxVolume at float.MinValue,
			// and its logarithm is NaN.
			var dbValue = 20.0 * Math.Log10 (maxVolume);
			var soundLevel = Consts.SoundLevel (dbValue);


			AddVolumeMeasurement (soundLevel);
		}
		void IMicrophoneModel.CalculateVolumeFromValue (float volumeValue){
			
			var dbValue = 20.0 * Math.Log10 (volumeValue);
			var soundLevel = Consts.SoundLevel (dbValue);					
			AddVolumeMeasurement (soundLevel);

		}

	}
}
