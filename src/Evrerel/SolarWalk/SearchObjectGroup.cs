/*
 * Describes a named group of sky objects, keeping its localization key as the tag and resolving
 * the localized title on first read, then caching it. Only the "dwarfs_asteroids" and "comets"
 * types map to an icon texture and an icon path; any other type gives null for both.
 */
using UnityEngine;

namespace Evrerel.SolarWalk
{
	public class SearchObjectGroup
	{
		private string name;

		private string title;

		private string _type;

		public string type => _type;

		public string tag => name;

		public string Title
		{
			get
			{
				if (title == null)
				{
					title = Localization.Localize(name);
				}
				return title;
			}
		}

		public Texture Icon
		{
			get
			{
				// "@2x" picks the high-density texture when Utils.PixelScale(1) is 2 or more.
				string suffix = ((Utils.PixelScale(1) < 2f) ? string.Empty : "@2x");
				if (type == "dwarfs_asteroids")
				{
					return Resources.Load("Textures/Interface/Search/Planets/dwarfssmall" + suffix) as Texture;
				}
				if (type == "comets")
				{
					return Resources.Load("Textures/Interface/Search/Planets/cometssmall" + suffix) as Texture;
				}
				return null;
			}
		}

		public string IconName
		{
			get
			{
				if (type == "dwarfs_asteroids")
				{
					return "Planets/dwarfssmall";
				}
				if (type == "comets")
				{
					return "Planets/cometssmall";
				}
				return null;
			}
		}

		public SearchObjectGroup(string name, string type)
		{
			this.name = name;
			_type = type;
		}
	}
}
