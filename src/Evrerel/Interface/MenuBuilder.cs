using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Evrerel.Interface
{
	/// <summary>
	/// One entry of the menu file. Fields (all optional): "id"; "title", a localization key;
	/// "header": true for a section title; "bool", the parameter a switch shows and sets; "text" and
	/// "comment", string parameters shown as the row's text and comment; "action" and "parameter",
	/// run on a tap; "items", the entries of a page of its own.
	/// </summary>
	public class MenuItem
	{
		public string Id;
		public string Title;
		public bool Header;
		public string Bool;
		public string Text;
		public string Comment;
		public string Action;
		public string Parameter;
		public List<MenuItem> Items;

		/// <summary>This entry or the first entry under it with the id.</summary>
		public MenuItem Find(string id)
		{
			if (Id == id)
			{
				return this;
			}
			if (Items != null)
			{
				foreach (MenuItem item in Items)
				{
					MenuItem found = item.Find(id);
					if (found != null)
					{
						return found;
					}
				}
			}
			return null;
		}
	}

	/// <summary>Reads the menu file (JSON, one root entry) into MenuItems.</summary>
	public class MenuBuilder
	{
		static MenuBuilder _instance;

		public static MenuBuilder Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new MenuBuilder();
				}
				return _instance;
			}
		}

		public MenuItem Load(string path)
		{
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
			{
				return Read(doc.RootElement);
			}
		}

		static MenuItem Read(JsonElement e)
		{
			MenuItem item = new MenuItem();
			item.Id = Text(e, "id");
			item.Title = Text(e, "title");
			item.Bool = Text(e, "bool");
			item.Text = Text(e, "text");
			item.Comment = Text(e, "comment");
			item.Action = Text(e, "action");
			item.Parameter = Text(e, "parameter");
			JsonElement value;
			item.Header = e.TryGetProperty("header", out value) && value.ValueKind == JsonValueKind.True;
			if (e.TryGetProperty("items", out value))
			{
				item.Items = new List<MenuItem>();
				foreach (JsonElement child in value.EnumerateArray())
				{
					item.Items.Add(Read(child));
				}
			}
			return item;
		}

		static string Text(JsonElement e, string name)
		{
			JsonElement value;
			return e.TryGetProperty(name, out value) ? value.GetString() : null;
		}
	}
}
