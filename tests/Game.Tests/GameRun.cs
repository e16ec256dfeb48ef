using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Game.Tests
{
	/// <summary>Runs the start program (host) as a user would: a fresh process on a data folder,
	/// typed commands on its input; returns what it printed.</summary>
	public sealed class GameRun
	{
		public string Data { get; } = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		public string Errors { get; private set; } = string.Empty;

		public GameRun() { Directory.CreateDirectory(Data); }

		/// <summary>The commands, one a line; settings are "Name=Value" overrides.</summary>
		public string Play(string commands, params string[] settings)
		{
			var psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
			psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
			psi.ArgumentList.Add("--data");
			psi.ArgumentList.Add(Data);
			foreach (string s in settings) { psi.ArgumentList.Add("--set"); psi.ArgumentList.Add(s); }
			using var p = Process.Start(psi);
			var err = p.StandardError.ReadToEndAsync();
			p.StandardInput.Write(commands.Replace("\r", string.Empty));
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			Errors = err.Result;
			// For a look at a run: GAME_TEST_LOG=folder keeps each run's input, output and log there.
			string log = Environment.GetEnvironmentVariable("GAME_TEST_LOG");
			if (log != null) File.WriteAllText(Path.Combine(Directory.CreateDirectory(log).FullName, Path.GetFileName(Data) + ".txt"), commands + "\n----\n" + output + "\n----\n" + Errors);
			return output;
		}

		/// <summary>The exceptions the game's code threw, as the engine logged them.</summary>
		public string[] Exceptions => Errors.Split('\n').Where(l => l.StartsWith("Exception: ") || l.StartsWith("Error: ")).ToArray();

		/// <summary>save.dat, where the game keeps it (a Steam build uses a folder inside the data folder).</summary>
		public string SaveFile => Directory.GetFiles(Data, "save.dat", SearchOption.AllDirectories).FirstOrDefault() ?? Path.Combine(Data, "save.dat");

		/// <summary>Writes save.dat as the game does (BSON of SaveData), from JSON such as
		/// {"ActivePlayerIndex":0,"playerList":[{"SaveData":{"Name":"Ann","Level":6}}]}; what it leaves
		/// out keeps the game's defaults when the game loads it.</summary>
		public void WriteSave(string json)
		{
			using var file = File.Create(SaveFile);
			using var writer = new Newtonsoft.Json.Bson.BsonWriter(file);
			Newtonsoft.Json.Linq.JToken.Parse(json).WriteTo(writer);
		}

		/// <summary>A level of the test's own, where the game reads levels with LevelEditor on
		/// (levels/NNN.txt, NNNe.txt for expert): its cells, its board of columns x rows inside the
		/// reserved outer ring, the Info values the test sets, and the rest of the file (Objetives,
		/// LevelItems); tab size and speeds are the game's usual ones.</summary>
		public void WriteLevel(string file, object cells, int columns, int rows, object info, object rest)
		{
			var level = Newtonsoft.Json.Linq.JObject.FromObject(rest);
			var i = Newtonsoft.Json.Linq.JObject.FromObject(info);
			i["TabHeight"] = i["TabWidth"] = 80;
			i["TotalColunas"] = columns + 2;
			i["TotalLinhas"] = rows + 2;
			level["Info"] = i;
			level["Configuration"] = Newtonsoft.Json.Linq.JObject.FromObject(new { FadeOutSpeed = 5, QuedaSpeed = 400 });
			level["BoardTabs"] = Newtonsoft.Json.Linq.JToken.FromObject(cells);
			Directory.CreateDirectory(Path.Combine(Data, "levels"));
			File.WriteAllText(Path.Combine(Data, "levels", file + ".txt"), level.ToString());
		}

		/// <summary>save.dat as JSON.</summary>
		public Newtonsoft.Json.Linq.JObject ReadSave()
		{
			using var file = File.OpenRead(SaveFile);
			return Newtonsoft.Json.Linq.JObject.Load(new Newtonsoft.Json.Bson.BsonReader(file));
		}

		/// <summary>Start, then wait until the main menu is on screen with its dialogs.</summary>
		public const string ToMainMenu = "wait 16\n";

		/// <summary>From the start of a new save: the player Ann, challenge and casual.</summary>
		public const string NewPlayer = ToMainMenu + "type interfaceCreatePlayer.edName Ann\ninterfaceCreatePlayer.NewPlayerOk\nwait 1\nformGameMode.Ok\n";
	}
}
