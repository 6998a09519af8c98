/*
 * Routes UI and execution notifications through one shared object. Callers reach it through
 * Instance, subscribe to its events, and publish by calling the matching On* method. Each On*
 * method invokes its event with the center as sender, so handlers run synchronously on the
 * publishing thread, one after another. Nested EventArgs types carry the payload for each kind of
 * event, and the events with no payload take plain EventArgs, which DisplayPaneModel sends as
 * EventArgs.Empty. Publishing when nothing has subscribed does nothing.
 */
using System;


namespace Messaging
{
	public class NotificationCenter
	{
		/// <summary>
		/// Created by the first read of Instance and then kept; nothing in this class replaces or
		/// clears it.
		/// </summary>
		private static NotificationCenter instance;
		


		public class CaptureEventArgs : EventArgs
		{
			public bool IsCapturing { get; set; }

			/// <summary>
			/// The argument named show is stored as IsCapturing.
			/// </summary>
			public CaptureEventArgs(bool show)
			{
				this.IsCapturing = show;
			}
		}

		public class DisplayPaneViewChangeEventArgs : EventArgs
		{
			public bool IsVisible { get; set; }
			public DisplayPaneViewChangeEventArgs(bool visible)
			{
				IsVisible = visible;
			}
		}

		public class HardwareAddressingViewChangeEventArgs : EventArgs
		{
			public bool IsEnabled { get; set; }
			public HardwareAddressingViewChangeEventArgs(bool enabled)
			{
				IsEnabled = enabled;
			}
		}

		public class ExecutionStoppedForStripEventArgs : EventArgs
		{
			/// <summary>
			/// The instruction at which strip execution stopped. The constructor stores it without
			/// checking, so handlers receive null if the publisher passed null.
			/// </summary>
			public Model.IInstruction InstructionForStoppedStrip {
				get;
				set;
			}

			public ExecutionStoppedForStripEventArgs(Model.IInstruction instruction)
			{
				InstructionForStoppedStrip = instruction;
			}
		}

		public class PortChangeEventArgs : EventArgs
		{
			/// <summary>
			/// Public mutable field. Every handler of one raise gets the same args object, so a
			/// change made by an earlier handler is seen by later ones.
			/// </summary>
			public Hardware.HardwarePort HardwarePort;

			public PortChangeEventArgs(Hardware.HardwarePort hardwarePort)
			{
				this.HardwarePort = hardwarePort;
			}
		}

		public class ParameterEventArgs : EventArgs
		{
			public Model.Parameter Parameter;

			public ParameterEventArgs(Model.Parameter parameter)
			{
				this.Parameter = parameter;
			}
		}

		public class DialogEventArgs : EventArgs 
		{
			public bool Showing;
			public Managers.DialogType DialogType;

			public DialogEventArgs(bool showing, Managers.DialogType dialogtype)
			{
				this.Showing = showing;
				this.DialogType = dialogtype;
			}
		}

		/// <summary>
		/// Private, so the Instance property is the only way to get a NotificationCenter.
		/// </summary>
		private NotificationCenter() { }

		public static NotificationCenter Instance 
		{ 
			get
			{
				if (instance == null)
				{
					instance = new NotificationCenter();
				}
				
				return instance;           
			}	
		}
		
		public event EventHandler DisplayPaneModelChangeNotification;
		public void OnDisplayPaneModelChangeNotification(EventArgs e)
		{
			// The delegate is copied to a local before the null check. A handler removed on
			// another thread between the check and the call then cannot leave a null to invoke.
			// Every On* method below repeats this pattern.
			var notification = DisplayPaneModelChangeNotification;
			if (notification != null) {
				// Handlers run in subscription order. If one throws, the later handlers are
				// skipped and the exception reaches whoever called this method.
				notification(this, e);
			}
		}
		
		public event EventHandler ExecutionWasStarted;
		public void OnExecutionWasStarted(EventArgs e)
		{
			var notification = ExecutionWasStarted;
			if (notification != null) {
				notification(this, e);
			}
		}

		public event EventHandler ExecutionWasStopped;
		public void OnExecutionWasStopped(EventArgs e)
		{
			var notification = ExecutionWasStopped;
			if (notification != null) {
				notification(this, e);
			}
		}

		public event EventHandler InstructionExecutionWasStarted;
		public void OnInstructionExecutionWasStarted(EventArgs e)
		{
			var notification = InstructionExecutionWasStarted;
			if(notification != null) {
				notification(this, e);
			}
		}
		
		public event EventHandler InstructionExecutionWasStopped;
		public void OnInstructionExecutionWasStopped(EventArgs e)
		{
			var notification = InstructionExecutionWasStopped;
			if(notification != null) {
				notification(this, e);
			}
		}
		
		public event EventHandler ProgramDidStopRunning;
		public void OnProgramDidStopRunning(EventArgs e)
		{
			var notification = ProgramDidStopRunning;
			if(notification != null) {
				notification(this, e);
			}
		}

		public event EventHandler<DisplayPaneViewChangeEventArgs> DisplayPaneViewChangeNotification;
		public void OnDisplayPaneViewChangeNotification(DisplayPaneViewChangeEventArgs e)
		{
			var notification = DisplayPaneViewChangeNotification;
			if (notification != null) {
				notification(this, e);
			}
		}

		public event EventHandler<HardwareAddressingViewChangeEventArgs> HardwareAddressingViewChangeNotification;
		/// <summary>
		/// Unlike the other On* methods, this name does not match its event,
		/// HardwareAddressingViewChangeNotification, so callers must use this name.
		/// </summary>
		public void OnHardwareAddressingViewChange(HardwareAddressingViewChangeEventArgs e)
		{
			var notification = HardwareAddressingViewChangeNotification;
			if (notification != null)
				notification(this, e);
		}

		public event EventHandler<ExecutionStoppedForStripEventArgs> ExecutionWasStoppedForStrip;
		public void OnExecutionWasStoppedForStrip(ExecutionStoppedForStripEventArgs e)
		{
			var notification = ExecutionWasStoppedForStrip;
			if (notification != null)
			{
				notification(this, e);
			}
		}

		public event EventHandler<PortChangeEventArgs> PortChangeNotification;
		public void OnPortChangeNotification(PortChangeEventArgs e)
		{
			var notification = PortChangeNotification;
			if (notification != null)
			{
				notification(this, e);
			}
		}

		/// <summary>
		/// This event and ParameterRemovedFromCanvas both use ParameterEventArgs, so a handler
		/// subscribed to both can tell them apart only by which event fired.
		/// </summary>
		public event EventHandler<ParameterEventArgs> ParameterAddedToCanvas;
		public void OnParameterAddedToCanvas(ParameterEventArgs e)
		{
			var notification = ParameterAddedToCanvas;
			if (notification != null)
			{
				notification(this, e);
			}
		}

		public event EventHandler<ParameterEventArgs> ParameterRemovedFromCanvas;
		public void OnParameterRemovedFromCanvas(ParameterEventArgs e)
		{
			var notification = ParameterRemovedFromCanvas;
			if (notification != null)
			{
				notification(this, e);
			}
		}

		public event EventHandler<DialogEventArgs> DialogChangedState;
		/// <summary>
		/// Raises DialogChangedState. Showing and DialogType tell handlers which dialog opened or
		/// closed.
		/// </summary>
		public void OnDialogChangeState(DialogEventArgs e)
		{
			var notification = DialogChangedState;
			if (notification != null)
			{
				notification(this,e);
			}
		}

		public event EventHandler<CaptureEventArgs> CaptureChangedState;

		public void OnCaptureChangeState(CaptureEventArgs e)
		{
			var notification = CaptureChangedState;
			if (notification != null) {
				notification (this, e);
			}
		}



	}
}
