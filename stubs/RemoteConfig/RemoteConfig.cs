// Stand-in for the remote config service's client (the maker's RemoteConfig door): it fetches from the server's stand-in and hands out the values.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Evrerel.Service
{
	/// <summary>
	/// Init fetches every value and raises OnFetchComplete. GetValue parses a value's JSON into
	/// strings, numbers (long or double), bools, List&lt;object&gt; and Dictionary&lt;string, object&gt;.
	/// </summary>
	public class RemoteConfig
	{
		private static RemoteConfig created;
		private Dictionary<string, string> values = new Dictionary<string, string>();

		public RemoteConfig()
		{
			created = this;
		}

		public static RemoteConfig Instance
		{
			get { return Singleton<RemoteConfig>.Instance; }
		}

		public static bool HasInstance
		{
			get { return created != null; }
		}

		public event Action OnFetchComplete;

		public void Init()
		{
			values = RemoteConfigServer.Fetch();
			Debug.Log("RemoteConfig: fetch complete, " + values.Count + " values");
			if (OnFetchComplete != null)
			{
				OnFetchComplete();
			}
		}

		public T GetValue<T>(string key)
		{
			string json;
			if (!values.TryGetValue(key, out json))
			{
				Debug.Log("RemoteConfig: no value " + key);
				return default(T);
			}
			using (JsonDocument document = JsonDocument.Parse(json))
			{
				object value = ToObject(document.RootElement);
				if (value is T)
				{
					return (T)value;
				}
			}
			Debug.Log("RemoteConfig: value " + key + " is not a " + typeof(T).Name);
			return default(T);
		}

		private static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						dictionary[property.Name] = ToObject(property.Value);
					}
					return dictionary;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
					{
						list.Add(ToObject(item));
					}
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long whole;
					if (element.TryGetInt64(out whole))
					{
						return whole;
					}
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
