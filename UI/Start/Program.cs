// The app's start, in place of the scene that would hold the app's objects: it points the engine
// stand-in at the app's data folder (Data beside this exe), builds the scene and the prefabs in
// code (Scene.cs), makes the calls the missing bootstrap would make and runs frames until
// Application.Quit.
//
// Settings: the project folder and the preferences live under the user's home (HOME); the
// environment variable APP_PERSISTENT_DATA points the preferences (persistentDataPath) elsewhere.
// Lines on standard input act as a user would (Console.cs, Pointer.cs, Screen.cs): "help" lists them.
using System;
using System.IO;
using Managers;
using UnityEngine;

namespace Start
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string dataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
			string persistentDataPath = Environment.GetEnvironmentVariable("APP_PERSISTENT_DATA");
			if (string.IsNullOrEmpty(persistentDataPath))
			{
				persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "block-app");
			}
			FrameLoop.SetDataFolder(dataPath, persistentDataPath);

			Placeholders.Register();
			GameObject scene = Scene.Build();
			// Loading the scene: every object wakes.
			scene.SetActive(true);

			AppManager.Instance.Initialize();
			StartupManager.Instance.Initialize();
			ConsoleInput.Listen(new GameObject("StartInput"));

			FrameLoop.Run(45);
			Debug.Log("[Start] Quit");
		}
	}
}
