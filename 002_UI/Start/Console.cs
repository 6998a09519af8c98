// Standard input as a user's hands: each line is read on a thread and acted on in a frame.
//   click <name>   clicks the active object of that name (or path), as a pointer click would
//   state          prints the app's mode, whether startup screens still run, and the lobby's projects
using System;
using System.Linq;
using System.Threading;
using DoOnMainThread;
using Managers;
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
			else if (command == "state")
			{
				var lobby = LobbyManager.Instance;
				string projects = lobby && lobby.ProjectsLoaded
					? string.Join("|", UnityEngine.Object.FindObjectsOfType<LobbyProject>().Select(p => p.Name).OrderBy(n => n))
					: "";
				Debug.Log("[Start] state mode=" + AppManager.Instance.ApplicationMode + " startup=" + (StartupManager.Instance ? "running" : "done")
					+ " lobby=" + (lobby && lobby.ProjectsLoaded ? "loaded" : "none") + " projects=" + projects);
			}
		}
	}
}
