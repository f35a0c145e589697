/*
 * Keeps one music player alive across scene loads and destroys any later copy. It plays an
 * optional starting clip once, then picks the next playlist clip each time the audio source stops,
 * either in order or at random.
 */
using FullInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Crossing
{
	public class MusicPlayer : BaseBehavior
	{
		public static MusicPlayer Instance;

		[InspectorCategory("Setup")]
		public AudioClip StartingSong;

		[InspectorCategory("Setup")]
		public List<AudioClip> Playlist = new List<AudioClip>();

		[InspectorCategory("Setup")]
		public bool Shuffle;

		private AudioSource source;


		protected override void Awake()
		{
			base.Awake();

			if (Instance)
			{
				Destroy(gameObject);
				return;
			}

			DontDestroyOnLoad(gameObject);
			Instance = this;
			source = GetComponent<AudioSource>();
		}


		private void Start()
		{
			if (StartingSong)
			{
				source.clip = StartingSong;
				source.Play();
			}
		}


		private void Update()
		{
			if (!source.isPlaying && Playlist.Count > 0)
			{
				// IndexOf gives -1 when the playing clip isn't in the playlist, as with the
				// starting song, so playback begins at index 0.
				int currentIndex = Playlist.IndexOf(source.clip);
				int next = ((currentIndex + 1) % Playlist.Count);

				if (Shuffle)
				{
					next = UnityEngine.Random.Range(0, Playlist.Count);
					// Rerolls until the pick differs from the current clip. It skips this for a
					// one-clip playlist, where the loop could never end.
					while (next == currentIndex && Playlist.Count > 1)
					{
						next = UnityEngine.Random.Range(0, Playlist.Count);
					}
				}

				source.clip = Playlist[next];
				source.Play();
			}
		}
	}
}
