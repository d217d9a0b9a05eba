/*
 * Wraps one sky object as a search item: the constructor derives the localized name, an optional
 * synonym comment and the flags from the object's tag. The overridden properties fill the name,
 * display name, image and optional parameter lazily from those values. The type code picks the
 * icon: 0 and -1 load from the solar system folder, 1 from satellites, 2 the shared star texture,
 * and any other code gets none.
 */
using System.Collections.Generic;
using UnityEngine;
using Evrerel.Interface;

namespace Evrerel.SolarWalk
{
	public class SolarWalkSearchItem : SearchItem
	{
		/// <summary>
		/// Read by LoadIcon and sent with the tag in SolarWalkSearchProvider.ItemSelected; tabs
		/// overwrite it after construction.
		/// </summary>
		public int skyObjectType = -1;

		public string skyObjectName { get; private set; }

		public string skyObjectTag { get; private set; }

		public bool IsEnabledInOrrery => true;

		public override string comment
		{
			get
			{
				return base.comment;
			}
			set
			{
				base.comment = value;
			}
		}

		public override string displayName
		{
			get
			{
				if (base.displayName == null)
				{
					return Localization.Localize(name);
				}
				return base.displayName;
			}
			set
			{
				base.displayName = value;
				// Search texts are seeded only while the list is null, so a later rename changes
				// the shown name but not the text that search matches.
				if (searchTexts == null)
				{
					searchTexts = new List<string>();
					searchTexts.Add(value);
				}
			}
		}

		public override Texture itemImage
		{
			get
			{
				// Loads the icon on first read and caches it; if loading gives null, the next read
				// tries again.
				if (base.itemImage == null && name != null)
				{
					base.itemImage = GetIcon();
				}
				return base.itemImage;
			}
			set
			{
				base.itemImage = value;
			}
		}

		public override string name
		{
			get
			{
				if (base.name == null && skyObjectName != null)
				{
					base.name = skyObjectName;
				}
				return base.name;
			}
			set
			{
				base.name = value;
			}
		}

		public override object optionalParam
		{
			get
			{
				if (base.optionalParam == null)
				{
					optionalParam = skyObjectName;
				}
				return base.optionalParam;
			}
			set
			{
				base.optionalParam = value;
			}
		}

		public SolarWalkSearchItem(string skyObjectTag, int type, bool isAccessible, bool isSelectable)
		{
			this.skyObjectTag = skyObjectTag;
			// Type 1 uses the "shortname_" key, and every other type uses the "name_" key.
			skyObjectName = Localization.Localize(((type == 1) ? "shortname_" : "name_") + skyObjectTag, "name");
			string synonymKey = "syn_" + skyObjectTag;
			string synonym = Localization.Localize(synonymKey, "name");
			// The comment is set only when a synonym translation exists, meaning the lookup gave
			// back something other than the key itself.
			if (synonym != synonymKey)
			{
				comment = synonym;
			}
			this.isAccessible = isAccessible;
			this.isSelectable = isSelectable;
			skyObjectType = type;
			displayName = skyObjectName;
		}

		private Texture GetIcon()
		{
			return LoadIcon(skyObjectTag);
		}

		private Texture LoadIcon(string name)
		{
			string suffix = ((Utils.PixelScale(1) < 2f) ? string.Empty : "@2x");
			if (skyObjectType == 0 || skyObjectType == -1)
			{
				return Resources.Load<Texture>($"Textures/Interface/Search/SolarSystem/{name}small{suffix}");
			}
			if (skyObjectType == 1)
			{
				return Resources.Load<Texture>($"Textures/Interface/Search/Satellites/sat{name}{suffix}");
			}
			if (skyObjectType == 2)
			{
				return Resources.Load<Texture>($"Textures/Interface/Search/Stars/Star{suffix}");
			}
			return null;
		}
	}
}
