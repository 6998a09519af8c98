using System;
using System.Collections.Generic;
using Hardware;
using Hardware.Sensors;
using ZenvaRio;
using Logging;
using Managers;

namespace Model
{
	/// <summary>
	/// Single shared registry of blocks that are waiting. Timed and sound waits are polled by Tick;
	/// distance and tilt waits are driven by sensor callbacks.
	/// </summary>
	public class WaitForController
	{
		/// <summary>
		/// One pending wait. It completes through FinalizeWaiter, and it also listens for parameter
		/// and instruction changes so that it can finish early.
		/// </summary>
		public class WaitAction : ISensorControllerObserver, IParameterStateListener, IInstructionStateListener
		{
			private readonly WaitForController waitforController;
			public Func<string, bool> Condition;
			public Action Completion;
			public string Value;
			public HardwarePort Port;
			public string Mode;
			public ParameterType Type;
			public DateTime StartTime;
			public IInstruction Instruction;
			
			public WaitAction (WaitForController controller)
			{
				this.waitforController = controller;
			}

			/// <summary>
			/// Completion is cleared before list removal so that a second call, for example a
			/// sensor update arriving after a parameter change, cannot run it twice. The listener
			/// is unregistered on every call.
			/// </summary>
			public void FinalizeWaiter()
			{
				if (Completion != null)
				{
					Completion ();
					Completion = null;
				}
				
				
				if (waitforController.TimedWaitActions.Contains (this)) {
					waitforController.TimedWaitActions.Remove (this);
				}
				
				// Instruction must be set before this runs; InitWithInstruction assigns it before
				// any path can finalize.
				Instruction.UnregisterInstructionStateListener(this);
			}
			
			//Check if our condition block is present and returns true
			public bool EvaluateCondition()
			{
				return Condition != null && Condition (Value);
			}
			
			//Sets up the condition block based off the TiltSensor mode
			public Func<string, bool> ConditionBlockFromTiltSensorMode()
			{
				if (Mode == "TiltSensorChange")
				{
					int targetValue = 0;
					// If Value does not parse, the target is 0. The wait then ends on the first
					// reading other than 0.
					int.TryParse(Value, out targetValue);
					
					return (updatedParameterValue) =>{
						int updatedValue = 0;
						int.TryParse (updatedParameterValue, out updatedValue);
						return updatedValue != targetValue;
					};
				}
				 
				else
				{
					// Waits until the reading equals the tilt value for this mode. The target is
					// fixed when the block is built, so a mode change needs a rebuild, which
					// DidChangeMode does.
					int targetValue = SensorController.Instance.ValueFromTiltSensorMode(Mode);
					return (updatedParameterValue) => {
						int updatedValue = 0;
						int.TryParse (updatedParameterValue, out updatedValue);
						return updatedValue == targetValue;
					}; 
				}
			}

			//Sets up the condition block based off the DistanceSensor Mode
			public Func<string, bool> ConditionBlockFromDistanceSensorMode()
			{
				if (Mode == "DistanceSensorDefault")
				{
					return (updatedParameterValue) =>{
						int updatedValue = 0;
						int.TryParse (updatedParameterValue, out updatedValue);
						// The default mode fires when the reading is below 8. For example, a
						// reading of 7 completes and a reading of 8 keeps waiting.
						int targetValue = UI.Consts.DistanceSensorTriggerThreshold;
						return targetValue > updatedValue;
					};
				}
				else
				{
					int targetValue = 0;
					// For the other distance modes, the comparison baseline is the value when the
					// condition is built, at setup or on a mode change. If that value does not
					// parse, the baseline is 0.
					int.TryParse(Value, out targetValue);
					
					return (updatedParameterValue) => {
						int updatedValue = 0;
						int.TryParse (updatedParameterValue, out updatedValue);
						return WaitForController.ValidateDistanceSensorMode (Mode, updatedValue, targetValue);
					}; 
				}
			}

			#region  ISensorControllerObserver implementation

			public bool DidUpdateValueData (SensorController controller, int newValue, HardwarePort port, IOType type)
			{
				// A null Port accepts readings from any port.
				if (this.Port != null && this.Port != port)
				{
					return false;
				}
				if ((Type == ParameterType.TiltSensorNeutral && type == IOType.LEIOTypeTiltSensor) || (Type == ParameterType.MotionSensor && type == IOType.LEIOTypeMotionSensor))
				{
					// Value is overwritten with the live reading, so the condition compares that
					// reading against the target captured when the block was built.
					this.Value = newValue.ToString ("0");
					if (this.EvaluateCondition ())
					{
						this.FinalizeWaiter ();
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}


			#endregion

			#region IInstructionStateListener

			public void InstructionDidLooseContainingLoopInstruction ()
			{
			}

			public void InstructionDidGainContainingLoopInstruction ()
			{
			}

			public void InstructionDidLoosePreviousInstruction ()
			{
			}

			public void InstructionDidGainPreviousInstruction ()
			{
			}

			public void InstructionDidLooseParameter (Instruction instruction)
			{
				FinalizeWaiter();
			}

			public void InstructionDidGainParameter (Instruction instruction)
			{
			}

			#endregion

			#region IParameterStateListener

			//Update our Conditional block if the Mode is changed
			public void DidChangeMode (string mode)
			{
				this.Mode = mode;
				// Both the tilt and the distance conditions depend on Mode, so they are
				// rebuilt here.
				if (Type == ParameterType.TiltSensorNeutral)
				{
					Condition = ConditionBlockFromTiltSensorMode ();
				}
				if (Type == ParameterType.MotionSensor)
				{
					Condition = ConditionBlockFromDistanceSensorMode ();
				}
				if (EvaluateCondition ())
				{
					FinalizeWaiter ();
				}
			}

			//Refreshes the sensor value from the new port and re-evaluates the condition.
			public void DidChangePort (HardwarePort port)
			{
				this.Port = port;
				if (Type == ParameterType.MotionSensor)
				{
					this.Value = SensorController.Instance.CurrentDistanceSensorValue (Port).ToString ("0");
				}
				if (Type == ParameterType.TiltSensorNeutral)
				{
					this.Value = SensorController.Instance.CurrentTiltSensorValue (Port).ToString ("0");
				}
				if (EvaluateCondition ())
				{
					FinalizeWaiter ();
				}
				return;
			}

			//This callback notifies us whenever a value has changed.
			public void DidChangeValue (string value)
			{
				this.Value = value;
				if (EvaluateCondition())
				{
					FinalizeWaiter();
				}
			}


			#endregion
		}

		private static WaitForController instance;
		private float waitForSecondModifier = 1f;
		public List<WaitAction> TimedWaitActions = new List<WaitAction>();

		private WaitForController ()
		{

		}

		public static WaitForController Instance 
		{ 
			get
			{
				if (instance == null)
				{
					instance = new WaitForController();
				}
				
				return instance;           
			}	
		}

		//Evaluates all the blocks present if they are satisfied with their criteria.
		public void Tick()
		{
			// Iterating backwards is required because FinalizeWaiter removes the current action
			// from this list during the loop.
			for (var i = TimedWaitActions.Count - 1; i > -1; i--)
			{
				if (TimedWaitActions[i].Condition != null)
				{
					if (TimedWaitActions[i].Condition (TimedWaitActions[i].Value))
					{
						TimedWaitActions[i].FinalizeWaiter ();
					}

				} else
				{
					// A timed action with no condition is finished immediately rather than left to
					// block forever.
					TimedWaitActions[i].FinalizeWaiter ();
				}
			}
		}

		//Checks to match modes on the distance value with the present sensor number
		public static bool ValidateDistanceSensorMode(string Mode, int currentParameterValue, int oldValue)
		{
			// oldValue is the baseline. An unknown mode string yields false, so that wait never
			// completes through this check.
			bool closerComparisonResult = (Mode == "DistanceSensorCloser") && (currentParameterValue < oldValue);
			bool fartherComparisonResult = (Mode == "DistanceSensorFurther") && (currentParameterValue > oldValue);
			bool differenceComparisonResult = (Mode == "DistanceSensorChange") && (currentParameterValue != oldValue);
			return (closerComparisonResult || fartherComparisonResult || differenceComparisonResult);


		}

		//The entry point for a wait action, each param that is specific to its current instruction type and parameter is stored as an instance variable
		//that is later on compared during callbacks.
		public void InitWithInstruction(Model.IInstruction instruction, string parameterValue, Action completionBlock)
		{
			WaitAction action = new WaitAction(this);
			action.Completion = completionBlock;
			action.StartTime = DateTime.Now;
			action.Instruction = instruction;
			// Registered before any early finalize, so FinalizeWaiter can always unregister.
			instruction.RegisterInstructionStateListener(action);


			if (instruction.Parameter != null)
			{
				action.Port = instruction.Parameter.Port;
				action.Mode = instruction.Parameter.Mode;
				action.Value = parameterValue;
				action.Type = instruction.Parameter.Type;
				
				//Various kinds of inputs that we wait on.
				if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.WaitFor || instruction.InstructionTypeDefinition.InstructionType == InstructionType.MotorOnFor) 
				{
					switch (instruction.Parameter.Type) {
					case ParameterType.NumberInput:
					case ParameterType.TextInput:
					case ParameterType.RandomInput:
						action.Condition = (updatedParameterValue) => {
							var duration = 0f;
							float.TryParse(updatedParameterValue,out duration);
							// The duration is re-read from the live parameter value on each tick.
							// For example, "2" with the modifier at 1 finishes after more than 2
							// seconds; text that does not parse gives 0, which finishes on the
							// next tick.
							return DateTime.Now.Subtract(action.StartTime).TotalSeconds > duration * waitForSecondModifier;
						};

						TimedWaitActions.Add (action);

						break;
					case ParameterType.DisplayInput: 

						action.Condition = (updatedParameterValue) => {
							var duration = 0f;
							// The argument is ignored; the duration comes from the display pane
							// label at each check.
							float.TryParse(DisplayPaneModel.Instance.Label,out duration);
							return DateTime.Now.Subtract(action.StartTime).TotalSeconds > duration * waitForSecondModifier;
						};
						TimedWaitActions.Add (action);

						break;
					case ParameterType.SoundSensorInput:

						action.Condition = (updatedParameterValue) => {
							// Completes once the averaged microphone level reaches 8.
							int value = UI.MicrophoneController.Instance.MicrophoneModel.CalculateVolume();
							if(value >= UI.Consts.VolumeTriggerThreshold) { 
								return true;
							}
							return false;
						};
						TimedWaitActions.Add (action);
						break;
					case ParameterType.MotionSensor:
						action.Condition = action.ConditionBlockFromDistanceSensorMode ();
						SensorController.Instance.AddObserver (action);
						break;
					case ParameterType.TiltSensorNeutral:
						action.Condition = action.ConditionBlockFromTiltSensorMode ();
						SensorController.Instance.AddObserver (action);
						// For absolute tilt modes, an immediate check covers a sensor that is
						// already in position and might send no new reading. Change mode needs a
						// reading that differs, so it skips this check.
						if(action.Mode != "TiltSensorChange" && action.EvaluateCondition ())
						{
							action.FinalizeWaiter ();
						}
						break;
					default:

						action.FinalizeWaiter ();
						break;
					}
                    
				}
				//Play Sound.  If we are peforming a play instruction we can calculate the delay up front and not have to check the condition 
				if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.PlaySound)
				{
					var playType = instruction.Parameter.Type;
					switch (playType)
					{
						case ParameterType.NumberInput:
						case Model.ParameterType.SoundLeftMiddle:
						case Model.ParameterType.SoundMiddleRight:
						case Model.ParameterType.SoundLeftRight:
						case Model.ParameterType.SoundLeftMiddleRight:
						case Model.ParameterType.SoundCarBrake:
						case Model.ParameterType.SoundMachineSqueal:
							// The sound length is fixed up front, and the condition ignores later
							// parameter value changes.
							float delay = Managers.AppManager.Instance.AudioManager.GetSoundLength(parameterValue);
							action.Condition = (updatedParameterValue) =>
							{
								return DateTime.Now.Subtract(action.StartTime).TotalSeconds > delay;
							};
							TimedWaitActions.Add(action);
							break;
						default:
							action.FinalizeWaiter();
							break;
					}

				}
				
				// Set even if the action has already finished; the listener callbacks then only
				// re-run the condition.
				instruction.Parameter.ParameterStateListener = action;
			}
			else
			{
				action.FinalizeWaiter();
			}
		}
	}
}
