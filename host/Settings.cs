// MainConfig's inspector values are scene data: the start reads them from settings.json (or the
// file given with --settings), with "--set Name=Value" overrides, and puts them on the scene's
// MainConfig by name. FullGame is no setting: the start always builds the free product (a new save
// starts locked); only a test's own call tries the full build.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace Host
{
	public static class Settings
	{
		static JObject values = new JObject();

		public static void Load(string file, IEnumerable<string> overrides)
		{
			values = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
			foreach (string o in overrides)
			{
				int eq = o.IndexOf('=');
				values[o.Substring(0, eq)] = o.Substring(eq + 1);
			}
			if (values.Remove(nameof(MainConfig.FullGame))) Console.WriteLine("! MainConfig has no setting FullGame: the start builds the free product");
		}

		public static void Apply(MainConfig config)
		{
			config.FullGame = false;
			foreach (var pair in values)
			{
				FieldInfo f = typeof(MainConfig).GetField(pair.Key) ?? throw new KeyNotFoundException("MainConfig has no setting " + pair.Key);
				f.SetValue(config, pair.Value.ToObject(f.FieldType));
			}
		}
	}
}
