// Standard input as a user's hands: each line is read on a thread and run in the frames, one line
// after the other (a line that takes frames, such as a drag, ends before the next begins). A line is
// a verb and its arguments; each verb is a static method of this assembly marked [Command("verb")],
// taking the rest of the line, that either acts at once or returns an IEnumerator that runs as a
// coroutine. "help" lists the verbs. The verbs of the app's own areas:
//   js <script>    runs what the page's script would do in the web view (the web-view child runs no
//                  script of its own)
//   capture on|off|photo|video|stop
//                  the capture tool's calls to the camera, into the app's media folder
//   state          prints the app's mode, whether startup screens still run, the lobby's projects
//                  and the web view's state (page loaded, shown, insets)
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Managers;
using Model.Project;
using UI;
using UI.Lobby;
using UnityEngine;

namespace Start
{
	/// <summary>Marks a static method (string arguments; void or IEnumerator) as the verb of a line of input.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class CommandAttribute : Attribute
	{
		public readonly string Verb;
		public readonly string Usage;

		public CommandAttribute(string verb, string usage)
		{
			Verb = verb;
			Usage = usage;
		}
	}

	public class ConsoleInput : MonoBehaviour
	{
		static readonly BlockingCollection<string> lines = new BlockingCollection<string>();
		static readonly Dictionary<string, MethodInfo> commands = typeof(ConsoleInput).Assembly.GetTypes()
			.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.Where(m => m.IsDefined(typeof(CommandAttribute), false))
			.ToDictionary(m => m.GetCustomAttribute<CommandAttribute>().Verb);

		public static void Listen(GameObject host)
		{
			var thread = new Thread(() =>
			{
				string line;
				while ((line = System.Console.ReadLine()) != null)
				{
					lines.Add(line.Trim());
				}
			});
			thread.IsBackground = true;
			thread.Start();
			host.AddComponent<ConsoleInput>();
		}

		IEnumerator Start()
		{
			while (true)
			{
				if (!lines.TryTake(out string line) || line.Length == 0)
				{
					yield return null;
					continue;
				}
				IEnumerator running = null;
				bool more = true;
				while (more)
				{
					try
					{
						running = running ?? Run(line);
						more = running != null && running.MoveNext();
					}
					catch (Exception e)
					{
						Debug.Log("[Start] failed: " + line + ": " + (e is TargetInvocationException ? e.InnerException : e).Message);
						more = false;
					}
					if (more)
					{
						yield return running.Current;
					}
				}
			}
		}

		static IEnumerator Run(string line)
		{
			int space = line.IndexOf(' ');
			string verb = space < 0 ? line : line.Substring(0, space);
			string args = space < 0 ? "" : line.Substring(space + 1).Trim();
			if (!commands.TryGetValue(verb, out MethodInfo command))
			{
				Debug.Log("[Start] unknown command: " + verb + " (help lists them)");
				return null;
			}
			return command.Invoke(null, new object[] { args }) as IEnumerator;
		}

		[Command("help", "help: lists the commands")]
		static void Help(string args)
		{
			foreach (MethodInfo command in commands.Values.OrderBy(m => m.GetCustomAttribute<CommandAttribute>().Verb))
			{
				Debug.Log("[Start] " + command.GetCustomAttribute<CommandAttribute>().Usage);
			}
		}

		[Command("js", "js <script>: runs what the page's own script would run in the web view")]
		static void RunPageScript(string script)
		{
			TopBar.Instance.WebViewManager.EvaluatingJavaScript(script, false);
		}

		[Command("capture", "capture on|off|photo|video|stop: the capture manager's calls, into the media folder")]
		static void Capture(string action)
		{
			ICaptureManager camera = CaptureToolPane.Instance.CurrentCaptureManager;
			string media = PersisterUtilities.GetMediaStorageLocation();
			bool done = action == "on" ? camera.StartCaptureSession()
				: action == "off" ? camera.StopCaptureSession()
				: action == "photo" ? camera.CaptureImage(media)
				: action == "video" ? camera.StartRecording(media)
				: action == "stop" && camera.StopRecording(media);
			Debug.Log("[Start] capture " + action + ": " + done + " in " + media);
		}

		[Command("state", "state: the app's mode, startup, lobby projects and web view in one line")]
		static void State(string args)
		{
			var lobby = LobbyManager.Instance;
			var web = TopBar.Instance.WebViewManager;
			WebViewInsets insets = web.WebView.GetInsets();
			string projects = lobby && lobby.ProjectsLoaded
				? string.Join("|", UnityEngine.Object.FindObjectsOfType<LobbyProject>().Select(p => PersisterUtilities.LoadProjectFile(p.ProjectID)).Where(p => p != null).Select(p => p.Name).OrderBy(n => n))
				: "";
			Debug.Log("[Start] state mode=" + AppManager.Instance.ApplicationMode + " startup=" + (StartupManager.Instance ? "running" : "done")
				+ " lobby=" + (lobby && lobby.ProjectsLoaded ? "loaded" : "none") + " web=" + (web.WebView.Loaded() ? "loaded" : "loading")
				+ " shown=" + web.IsShowing + " insets=" + insets.Top + "," + insets.Left + "," + insets.Width + "x" + insets.Height + " projects=" + projects);
		}
	}
}
