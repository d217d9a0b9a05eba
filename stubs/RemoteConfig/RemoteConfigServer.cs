// Stand-in for the remote config server: it serves the entries of StreamingAssets/remote_config.json, each value as its JSON text.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Evrerel.Service
{
	public static class RemoteConfigServer
	{
		private static readonly Dictionary<string, string> published = new Dictionary<string, string>();

		/// <summary>
		/// A test publishes a value (JSON text); the next fetch serves it in place of the file's.
		/// null withdraws it.
		/// </summary>
		public static void SetValue(string key, string json)
		{
			if (json == null)
			{
				published.Remove(key);
				return;
			}
			published[key] = json;
		}

		public static Dictionary<string, string> Fetch()
		{
			string path = Path.Combine(Application.streamingAssetsPath, "remote_config.json");
			Debug.Log("Remote config server stand-in: fetch asked, serving " + path);
			Dictionary<string, string> values = new Dictionary<string, string>();
			using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
			{
				foreach (JsonProperty entry in document.RootElement.EnumerateObject())
				{
					values[entry.Name] = entry.Value.GetRawText();
				}
			}
			foreach (KeyValuePair<string, string> entry in published)
			{
				values[entry.Key] = entry.Value;
			}
			return values;
		}
	}
}
