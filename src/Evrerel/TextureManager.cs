using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Evrerel
{
	/// <summary>
	/// Planet textures by file name (without extension) and size, counted by their users. The
	/// device texture files are not read here: a texture is the engine's placeholder from
	/// Resources.
	/// </summary>
	public class TextureManager
	{
		private class Entry
		{
			public Texture Texture;
			public int References;
		}

		private static TextureManager instance;
		private readonly Dictionary<string, Entry> textures = new Dictionary<string, Entry>();

		public static TextureManager Instance
		{
			get { return instance ?? (instance = new TextureManager()); }
		}

		public bool FileExists(string path)
		{
			return !string.IsNullOrEmpty(path) && File.Exists(path);
		}

		/// <summary>The texture already held for name and size, or null.</summary>
		public Texture GetTextureSimple(string name, int size)
		{
			Entry entry;
			return textures.TryGetValue(Key(name, size), out entry) ? entry.Texture : null;
		}

		public void GetTexture(string name, int size, Action<Texture> done)
		{
			Texture texture = GetTextureSimple(name, size);
			done(texture != null ? texture : LoadTextureSynch(name, size, false));
		}

		public Texture2D LoadTextureSynch(string name, int size, bool mipmaps)
		{
			Debug.Log("TextureManager: no texture file read for " + name + " at " + size + ", placeholder used");
			return Resources.Load<Texture2D>(name);
		}

		public void AddRef(string name, int size, Texture texture)
		{
			Entry entry;
			if (!textures.TryGetValue(Key(name, size), out entry))
			{
				entry = new Entry { Texture = texture };
				textures[Key(name, size)] = entry;
			}
			entry.References++;
		}

		/// <summary>The last user's release drops the texture.</summary>
		public void RemoveRef(string name, int size)
		{
			Entry entry;
			if (textures.TryGetValue(Key(name, size), out entry) && --entry.References <= 0)
			{
				textures.Remove(Key(name, size));
			}
		}

		/// <summary>Drops the texture wherever it is held, as its owner is about to destroy it.</summary>
		public void FreeTextureMemory(Texture2D texture)
		{
			List<string> keys = new List<string>();
			foreach (KeyValuePair<string, Entry> pair in textures)
			{
				if (pair.Value.Texture == texture)
				{
					keys.Add(pair.Key);
				}
			}
			keys.ForEach(key => textures.Remove(key));
		}

		private static string Key(string name, int size)
		{
			return name + "@" + size;
		}
	}
}
