// The start: the part Unity plays. It reads the settings, points the data folder at the folder
// given, registers the scenes and prefabs, opens the first scene and turns typed commands (from
// standard input, or a file given as argument) into what Unity would deliver.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string script = null;
			var overrides = new List<string>();
			string data = Environment.GetEnvironmentVariable("GAME_DATA");
			string settingsFile = Path.Combine(AppContext.BaseDirectory, "settings.json");
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--data") data = args[++i];
				else if (args[i] == "--settings") settingsFile = args[++i];
				else if (args[i] == "--set") overrides.Add(args[++i]);
				else script = args[i];
			}
			Engine.DataPath = Path.GetFullPath(data ?? "data");
			Settings.Load(settingsFile, overrides);
			using (TextReader input = script == null ? Console.In : new StreamReader(script))
				Run(input, Console.Out);
			return 0;
		}

		/// <summary>Starts the game in its first scene and runs the commands until they end or the
		/// game quits; then the window closes (focus lost, application quit).</summary>
		public static void Run(TextReader input, TextWriter output)
		{
			Scenes.Register();
			Engine.LoadSceneNow("publisher");
			var commands = new Commands(output);
			string line;
			while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
			{
				try { commands.Execute(line); }
				catch (Exception e) { output.WriteLine("! " + (e.InnerException ?? e).Message); }
			}
			Engine.Broadcast("OnApplicationFocus", false);
			Engine.Broadcast("OnApplicationQuit");
			output.WriteLine(Engine.QuitRequested ? "(quit)" : "(end of input)");
		}
	}
}
