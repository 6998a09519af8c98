// Standard input as a user's hands: each line is read on a thread and acted on in a frame.
//   click <name>   clicks the active object of that name (or path), as a pointer click would
//   state          prints the app's mode, whether startup screens still run, the lobby's projects
//                  and the web view's state (page loaded, shown, insets)
//   js <script>    runs what the page's script would do in the web view (the web-view child runs no
//                  script of its own)
//   capture on|off|photo|video|stop
//                  the capture tool's calls to the camera, into the app's media folder
using System;
using System.Linq;
using System.Threading;
using DoOnMainThread;
using Managers;
using Model.Project;
using UI;
using UI.Lobby;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Start
{
	public static class ConsoleInput
	{
		public static void Start()
		{
			var thread = new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					string command = line.Trim();
					ExecuteOnMainThread.Enqueue(() => Run(command));
				}
			});
			thread.IsBackground = true;
			thread.Start();
		}

		static void Run(string command)
		{
			if (command.StartsWith("click "))
			{
				string name = command.Substring(6);
				GameObject target = GameObject.Find(name);
				if (target == null)
				{
					Debug.Log("[Start] not found: " + name);
					return;
				}
				ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
				Debug.Log("[Start] clicked: " + name);
			}
			else if (command.StartsWith("js "))
			{
				TopBar.Instance.WebViewManager.EvaluatingJavaScript(command.Substring(3), false);
			}
			else if (command.StartsWith("capture "))
			{
				ICaptureManager camera = CaptureToolPane.Instance.CurrentCaptureManager;
				string media = PersisterUtilities.GetMediaStorageLocation();
				string action = command.Substring(8);
				bool done = action == "on" ? camera.StartCaptureSession()
					: action == "off" ? camera.StopCaptureSession()
					: action == "photo" ? camera.CaptureImage(media)
					: action == "video" ? camera.StartRecording(media)
					: action == "stop" && camera.StopRecording(media);
				Debug.Log("[Start] capture " + action + ": " + done + " in " + media);
			}
			else if (command == "state")
			{
				var lobby = LobbyManager.Instance;
				var web = TopBar.Instance.WebViewManager;
				WebViewInsets insets = web.WebView.GetInsets();
				string projects = lobby && lobby.ProjectsLoaded
					? string.Join("|", UnityEngine.Object.FindObjectsOfType<LobbyProject>().Select(p => p.Name).OrderBy(n => n))
					: "";
				Debug.Log("[Start] state mode=" + AppManager.Instance.ApplicationMode + " startup=" + (StartupManager.Instance ? "running" : "done")
					+ " lobby=" + (lobby && lobby.ProjectsLoaded ? "loaded" : "none") + " web=" + (web.WebView.Loaded() ? "loaded" : "loading")
					+ " shown=" + web.IsShowing + " insets=" + insets.Top + "," + insets.Left + "," + insets.Width + "x" + insets.Height + " projects=" + projects);
			}
		}
	}
}
