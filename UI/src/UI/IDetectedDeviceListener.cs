/*
 * Declares hub connection tooltip stages, from Uninitialized to Deinitialized, and a device
 * listener whose callbacks carry only the device ID, not the changed values.
 */
using ZenvaRio;
using Views;

namespace UI 
{
	public enum TooltipState
	{
		Uninitialized,
		PressButtonOnPhysicalHub,
		SelectHubInConnectionCenter,
		ConnectionSuccess,
		Deinitialized
	}
	
	public interface IDetectedDeviceListener
	{
		void DidEnableEditMode(string deviceID, bool enable);
		void DidChangeState(string deviceID);
        void DidChangeConnectingState(string deviceID);


        void DidChangeButtonState(string deviceID);
		void DidChangeName(string deviceID);
		void DidUpdateBatteryLevel(string deviceID);
	}
}
