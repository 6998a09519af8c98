/*
 * Models one device: its connection state, name, button, battery and other readings, plus its
 * attached services, with every change reported to registered delegates. UpdateDeviceData merges a
 * DeviceContainer snapshot in which -1, or a null or empty name, means no value, and it notifies
 * only for fields that differ. Moving to a disconnected or error state removes each service first,
 * so the DidRemoveService calls come before DidChangeState.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ZenvaRio;
using ZenvaRio.Internal;


namespace ZenvaRio
{
	public class LEGODevice : ILEGODevice
	{
        /// <summary>
        /// A new device starts disconnected and not advertising; assigning that same value later
        /// fires nothing.
        /// </summary>
        DeviceState _state = DeviceState.DisconnectedNotAdvertising;
		DeviceConnectingState _connectingState;
        DeviceCategory _category = DeviceCategory.Unknown;
        DeviceFunction _supportedFunctions = DeviceFunction.Unknown;

        /// <summary>
        /// Stays -1 until a snapshot supplies an ID, because UpdateDeviceData skips -1.
        /// </summary>
        int _lastConnectedNetworkId = -1;

        List<ILEGODeviceDelegate> _delegates = new List<ILEGODeviceDelegate>();
		/// <summary>
		/// Services, InterternalServices and ExternalServices return new arrays, so changing a
		/// returned array leaves this list as it is.
		/// </summary>
		List<ILEGOService> _services = new List<ILEGOService>();

        internal LEGODevice(string deviceID)
        {
            DeviceID = deviceID;
        }

        /// <summary>
        /// Renames through the Windows device wrapper only; DeviceName changes only when a later
        /// UpdateDeviceData snapshot carries the new name.
        /// </summary>
        private static void LEGODevice_updateDeviceName(string legoDeviceID, string name)
        {
			LEGOPlatformUtils.Windows.SDK.DeviceWrapper.ChangeDeviceName(legoDeviceID, name);
        }

        #region ILEGODevice implementation

        public string DeviceName { get; private set; }

        public string DeviceID { get; private set; }

        public LEGODeviceInfo DeviceInfo { get; private set; }

        public bool ButtonPressed { get; private set; }

		public int BatteryLevel { get; private set; }

		public bool LowVoltageState {get; private set; }

		public DeviceState State 
        { 
            get { return _state; }
            set 
            {
                if (_state != value)
                {
					// Services are removed before _state changes, so DidRemoveService handlers
					// still see the old State. Looping over the Services copy lets RemoveService
					// shrink _services during the loop without an enumeration error.
					if (value == DeviceState.DisconnectedNotAdvertising || value == DeviceState.Error)
					{
						// remove all services if device is disconnected
						foreach (ILEGOService service in Services)
							RemoveService(service);
					}
                    
                    var oldValue = _state;
                    _state = value;

                    _delegates.ForEach(legoDeviceDelegate =>
                    {
                        legoDeviceDelegate.DidChangeState(this, oldValue, _state);
                    });
                }
            }
        }

        public DeviceConnectingState ConnectingState
		{
            get { return _connectingState; }
            set
            {
                if (_connectingState != value)
                {
                    var oldValue = _connectingState;
                    _connectingState = value;

					_delegates.ForEach(legoDeviceDelegate =>
					{
						legoDeviceDelegate.DidChangeConnectingState(this, oldValue, value);
					});
                }

            }
		}

		public DeviceCategory Category { get { return _category; } }

		public DeviceFunction SupportedFunctions { get { return _supportedFunctions; } }

		public int LastConnectedNetworkId { get { return _lastConnectedNetworkId; } }

		public ILEGOService[] Services { get { return _services.ToArray(); } }        

        public ILEGOService[] InterternalServices
        {
            get { return _services.FindAll(service => service.IsInternalService).ToArray(); }
        }

        public ILEGOService[] ExternalServices
        {
            get { return _services.FindAll(service => !service.IsInternalService).ToArray(); }
        }

       
        public void RegisterDelegate(ILEGODeviceDelegate legoDeviceDelegate)
        {
            if (!_delegates.Contains(legoDeviceDelegate))
            {
                _delegates.Add(legoDeviceDelegate);
            }
        }

        public void UnregisterDelegate(ILEGODeviceDelegate legoDeviceDelegate)
        {
            _delegates.Remove(legoDeviceDelegate);
        }

        public void AddService(ILEGOService service)
        {
            _services.Add(service);
            // The service is marked Connected before DidAddService, so handlers already see it
            // connected.
            service.State = ServiceState.Connected;
            // notify delegate
            _delegates.ForEach(legoDeviceDelegate =>
            {
                legoDeviceDelegate.DidAddService(this, service);
            });
        }

        public void RemoveService(string connectID)
        {
            // Precondition: a service with this ConnectID must be present; otherwise Find yields
            // null and setting State on the next line throws NullReferenceException.
            ILEGOService service = _services.Find(existing => existing.ConnectInfo.ConnectID == connectID);
            service.State = ServiceState.Disconnected;
            _services.Remove(service);

            // notify delegate
            _delegates.ForEach(legoDeviceDelegate =>
               {
                   legoDeviceDelegate.DidRemoveService(this, service);
               });
        }

        public void RemoveService(ILEGOService service)
        {
			service.State = ServiceState.Disconnected;
			// The result of Remove is ignored, so the state change and notifications happen even
			// for a service that is not in the list.
			_services.Remove(service);

            // notify delegate
			_delegates.ForEach(legoDeviceDelegate =>
			{
				legoDeviceDelegate.DidRemoveService(this, service);
			});
        }

        public ILEGOService FindService(IOType type)
        {
            // The earliest added service with this IOType wins; when none matches, a line is
            // logged and null is returned.
            ILEGOService service = _services.Find(s => s.ConnectInfo.Type == type);

            if(service == null)
            {
                Debug.Log("Could not find service for IOType: " + type.ToString());
            }
            
            return service;
        }

        public ILEGOService FindService(string connectID)
		{
			ILEGOService service = _services.Find(s => s.ConnectInfo.ConnectID == connectID);

			if (service == null)
			{
				Debug.Log("Could not find service for ConnectID: " + connectID);
			}

			return service;
		}

        /// <summary>
        /// Updates the device data.
        /// </summary>
        /// <param name="deviceContainer">Struct containing device data.</param>
		public void UpdateDeviceData(DeviceContainer deviceContainer)
		{
			// Set name
			if (!string.IsNullOrEmpty(deviceContainer.DeviceName))
			{
				// Reached only for a non-empty name, so a snapshot can never clear DeviceName.
				string oldValue = DeviceName;
				string newValue = deviceContainer.DeviceName;

				if (oldValue != newValue)
				{
					DeviceName = newValue;
					_delegates.ForEach(legoDeviceDelegate =>
					{
						legoDeviceDelegate.DidChangeName(this, oldValue, newValue);
					});
				}
			}

			// Set deviceID
			if (!string.IsNullOrEmpty(deviceContainer.DeviceID))
			{
                DeviceID = deviceContainer.DeviceID;
			}

			// Set button state
            if (ButtonPressed != (deviceContainer.ButtonState || deviceContainer.ButtonPressed))
			{
                // Either flag counts as pressed, so ButtonState false with ButtonPressed true
                // gives true, and the callback fires only when this combined value flips.
                bool newValue = deviceContainer.ButtonState || deviceContainer.ButtonPressed;
                ButtonPressed = newValue;
				_delegates.ForEach(legoDeviceDelegate =>
				{
					legoDeviceDelegate.DidChangeButtonState(this, newValue);
				});
			}

			// Set battery level
			if (deviceContainer.BatteryLevel != -1)
			{
				// Reached only when the snapshot's level is not -1; going from 75 to 80 fires
				// DidUpdateBatteryLevel(this, 75, 80).
				int oldValue = BatteryLevel;
				int newValue = deviceContainer.BatteryLevel;

				if (oldValue != newValue)
				{
					BatteryLevel = newValue;
					_delegates.ForEach(legoDeviceDelegate =>
					{
						legoDeviceDelegate.DidUpdateBatteryLevel(this, oldValue, newValue);
					});
				}
			}

			// Set Low Voltage Alert state
			if (LowVoltageState != deviceContainer.LowVoltageState)
			{
				// This field has no sentinel, so a false in the snapshot always replaces a true.
				bool newValue = deviceContainer.LowVoltageState;
				LowVoltageState = newValue;

				_delegates.ForEach(legoDeviceDelegate =>
				{
					legoDeviceDelegate.DidUpdateLowVoltageState(this, newValue);
				});
			}

			// Set LEGODeviceInfo
			if (deviceContainer.DeviceInfo != null && (DeviceInfo == null || !DeviceInfo.IsEqual(deviceContainer.DeviceInfo)))
			{
				// A null DeviceInfo in the snapshot is ignored; otherwise IsEqual decides whether
				// the stored info is replaced and announced.
				DeviceInfo = deviceContainer.DeviceInfo;
				_delegates.ForEach(legoDeviceDelegate =>
				{
					legoDeviceDelegate.DidUpdateDeviceInfo(this);
				});
			}

			// Set state
			if (deviceContainer.ConnectedState != -1)
			{
                DeviceState newState = State;
                // The integer is cast directly to DeviceState after -1 has been excluded as no
                // state reported.
                DeviceState updateState = (DeviceState)deviceContainer.ConnectedState;

				if (newState != updateState)
				{
                    // notify about changes
                    State = updateState;
					// The State setter has already fired DidChangeState, and removed services on a
					// disconnect or error. This adds a DidUpdateDeviceInfo, so delegates get two
					// callbacks for each state change.
					_delegates.ForEach(legoDeviceDelegate =>
					{
						legoDeviceDelegate.DidUpdateDeviceInfo(this);
					});
				}

			}

			// Set connecting state
            if (Utils.PlatformDefines.IsWindows10StoreOrDesktop() && deviceContainer.ConnectingState != -1)
			{
                DeviceConnectingState newConnectionState = ConnectingState;
                // Connecting-state updates use the same pattern, applied only while
                // PlatformDefines.IsWindows10StoreOrDesktop returns true.
                DeviceConnectingState updatedConnectionState = (DeviceConnectingState)deviceContainer.ConnectingState;

				if (newConnectionState != updatedConnectionState)
				{
                    // notify about changes;
                    ConnectingState = updatedConnectionState;
					_delegates.ForEach(legoDeviceDelegate =>
					{
						legoDeviceDelegate.DidUpdateDeviceInfo(this);
					});
				}
			}

			// Set device category
			if (deviceContainer.Category != -1)
			{
                // Category, supported functions and last network ID are stored without notifying
                // delegates, and each is skipped when its value is -1.
                _category = (DeviceCategory)deviceContainer.Category;
			}

			// Set supported functions
			if (deviceContainer.SupportedFunctions != -1)
			{
                _supportedFunctions = (DeviceFunction)deviceContainer.SupportedFunctions;
			}

			// Set LastConnectedNetwotkId
			if (deviceContainer.LastConnectedNetworkId != -1)
			{
                _lastConnectedNetworkId = deviceContainer.LastConnectedNetworkId;
			}
		}

		public void UpdateDeviceName(string name)
		{
            LEGODevice_updateDeviceName(DeviceID, name);
		}
        #endregion
    }
}
