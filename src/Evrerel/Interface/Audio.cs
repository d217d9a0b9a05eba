using System;
using UnityEngine;

namespace Evrerel.Interface
{
	/// <summary>
	/// Interface sounds: the click of buttons and the background music. The app says through
	/// IsSoundsOn and IsMusicOn whether each may play; the music follows IsMusicOn every frame.
	/// </summary>
	public static class Audio
	{
		const string ClickPath = "Sounds/click";
		const string MusicPath = "Sounds/music";

		public static Func<bool> IsSoundsOn;

		static Func<bool> isMusicOn;

		static AudioPlayer player;

		public static Func<bool> IsMusicOn
		{
			get { return isMusicOn; }
			set
			{
				isMusicOn = value;
				Player();
			}
		}

		public static void PlayClick()
		{
			if (IsSoundsOn == null || !IsSoundsOn())
				return;
			Player().Sounds.PlayOneShot(Resources.Load<AudioClip>(ClickPath));
		}

		static AudioPlayer Player()
		{
			if (player == null)
			{
				GameObject go = new GameObject("Audio");
				UnityEngine.Object.DontDestroyOnLoad(go);
				player = go.AddComponent<AudioPlayer>();
			}
			return player;
		}

		/// <summary>Holds the audio sources and starts or stops the music as IsMusicOn says.</summary>
		public class AudioPlayer : MonoBehaviour
		{
			public AudioSource Sounds;
			public AudioSource Music;

			void Awake()
			{
				Sounds = gameObject.AddComponent<AudioSource>();
				Music = gameObject.AddComponent<AudioSource>();
				Music.loop = true;
			}

			void Update()
			{
				bool on = isMusicOn != null && isMusicOn();
				if (on && !Music.isPlaying)
				{
					if (Music.clip == null)
						Music.clip = Resources.Load<AudioClip>(MusicPath);
					Music.Play();
				}
				else if (!on && Music.isPlaying)
					Music.Stop();
			}
		}
	}
}
