using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Core;
using Game.Const;

namespace Game.Manager
{
	/// <summary>
	/// Plays the game's music, its one-shot sounds and the sounds of the audio players that items
	/// and views own. Clips are named as in AudioConst and load through ResourceManager from
	/// PathConst.AUDIO + name; a sound asked for before its clip has loaded plays when it arrives.
	/// Music and one-shot sounds play on AudioSources of a scene object named "AudioManager".
	/// </summary>
	public class AudioManager : Singleton<AudioManager>
	{
		private GameObject root;
		private AudioSource musicSource;
		/// <summary>The music asked for last, or null when none.</summary>
		private string musicName;
		private List<AudioSource> soundSources = new List<AudioSource>();
		private List<AudioPlayer> players = new List<AudioPlayer>();

		/// <summary>Clips already loaded, by clip name.</summary>
		private Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
		/// <summary>What to do with each clip that is still loading, by clip name.</summary>
		private Dictionary<string, List<Action<AudioClip>>> waiting = new Dictionary<string, List<Action<AudioClip>>>();
		private bool isBound;

		/// <summary>
		/// The scene object that holds the music and sound sources; made again if it was destroyed.
		/// </summary>
		private GameObject Root
		{
			get
			{
				if (root == null)
				{
					root = new GameObject("AudioManager");
					musicSource = root.AddComponent<AudioSource>();
					musicSource.loop = true;
					soundSources.Clear();
					musicName = null;
				}
				return root;
			}
		}

		/// <summary>
		/// Plays a sound once, at once: every caller passes a delay of 0.
		/// </summary>
		public void PlaySound(string name, int delay = 0)
		{
			RequestClip(name, clip => PlayOnce(name, clip));
		}

		private void PlayOnce(string name, AudioClip clip)
		{
			GameObject go = Root;
			AudioSource source = null;
			for (int i = soundSources.Count - 1; i >= 0; i--)
			{
				if (soundSources[i] == null)
				{
					soundSources.RemoveAt(i);
				}
				else if (!soundSources[i].isPlaying)
				{
					source = soundSources[i];
				}
			}
			if (source == null)
			{
				source = go.AddComponent<AudioSource>();
				soundSources.Add(source);
			}
			source.clip = clip;
			source.loop = false;
			source.volume = 1f;
			source.panStereo = 0f;
			source.Play();
			Debug.Log("play sound " + name);
		}

		/// <summary>
		/// Plays the music in a loop in place of the current one. The same music asked for again
		/// goes on without restarting.
		/// </summary>
		public void PlayMusic(string name)
		{
			GameObject go = Root;
			if (name == musicName)
			{
				return;
			}
			musicName = name;
			musicSource.Stop();
			RequestClip(name, clip =>
			{
				// A later PlayMusic wins over a clip that arrives late.
				if (musicName != name || musicSource == null)
				{
					return;
				}
				musicSource.clip = clip;
				musicSource.loop = true;
				musicSource.Play();
				Debug.Log("play music " + name);
			});
		}

		/// <summary>
		/// Makes an audio player under parent. A 3D player is panned and faded by its distance
		/// from the camera in UpdateAudioPlayers.
		/// </summary>
		public AudioPlayer CreateAudioPlayer(Transform parent, bool is3D)
		{
			PrunePlayers();
			GameObject go = new GameObject("AudioPlayer");
			go.transform.SetParent(parent, false);
			go.transform.localPosition = Vector3.zero;
			AudioPlayer player = go.AddComponent<AudioPlayer>();
			player.source = go.AddComponent<AudioSource>();
			player.is3D = is3D;
			players.Add(player);
			return player;
		}

		/// <summary>
		/// Plays a clip on the player, looped or once. A looped clip that the player is already
		/// playing goes on without restarting, since items ask for it again while it runs.
		/// </summary>
		public void PlayAudio(string name, bool loop, AudioPlayer player)
		{
			if (loop && player.clipName == name && player.source.loop && player.source.isPlaying)
			{
				return;
			}
			player.clipName = name;
			player.source.Stop();
			RequestClip(name, clip =>
			{
				// The player may have been stopped, given another clip or destroyed meanwhile.
				if (player == null || player.clipName != name)
				{
					return;
				}
				player.source.clip = clip;
				player.source.loop = loop;
				player.source.Play();
				Debug.Log((loop ? "play looped audio " : "play audio ") + name);
			});
		}

		/// <summary>
		/// Stops the player's clip, also one that is still loading.
		/// </summary>
		public void StopAudio(AudioPlayer player)
		{
			if (player.clipName != null)
			{
				Debug.Log("stop audio " + player.clipName);
			}
			player.clipName = null;
			player.source.Stop();
		}

		/// <summary>
		/// Stops the player and destroys it.
		/// </summary>
		public void RemoveAudio(AudioPlayer player)
		{
			StopAudio(player);
			players.Remove(player);
			UnityEngine.Object.Destroy(player.gameObject);
		}

		/// <summary>
		/// Places the 3D players' sound against the camera at cameraX: panned by how far left or
		/// right of the camera they are, at full volume while on screen and fading out over the next
		/// half screen.
		/// </summary>
		public void UpdateAudioPlayers(float cameraX)
		{
			PrunePlayers();
			float half = Singleton<CameraManager>.Instance.wSize;
			for (int i = 0; i < players.Count; i++)
			{
				AudioPlayer player = players[i];
				if (!player.is3D)
				{
					continue;
				}
				float dx = player.transform.position.x - cameraX;
				player.source.panStereo = Mathf.Clamp(dx / half, -1f, 1f);
				player.source.volume = Mathf.Clamp(2f - Mathf.Abs(dx) / half, 0f, 1f);
			}
		}

		/// <summary>
		/// Stops the one-shot sounds and removes every audio player (leaving a place). The music
		/// goes on.
		/// </summary>
		public void Clear()
		{
			for (int i = 0; i < soundSources.Count; i++)
			{
				if (soundSources[i] != null)
				{
					soundSources[i].Stop();
				}
			}
			PrunePlayers();
			for (int i = players.Count - 1; i >= 0; i--)
			{
				RemoveAudio(players[i]);
			}
		}

		/// <summary>
		/// Drops the players that were destroyed with their owner.
		/// </summary>
		private void PrunePlayers()
		{
			for (int i = players.Count - 1; i >= 0; i--)
			{
				if (players[i] == null)
				{
					players.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Hands the clip to onReady at once if it is loaded, else when ResourceManager reports it.
		/// </summary>
		private void RequestClip(string name, Action<AudioClip> onReady)
		{
			AudioClip clip;
			if (clips.TryGetValue(name, out clip))
			{
				onReady(clip);
				return;
			}
			List<Action<AudioClip>> list;
			if (waiting.TryGetValue(name, out list))
			{
				list.Add(onReady);
				return;
			}
			waiting.Add(name, new List<Action<AudioClip>> { onReady });
			if (!isBound)
			{
				isBound = true;
				Singleton<ResourceManager>.Instance.AddCallBack(OnResourceLoaded);
			}
			// A clip that ResourceManager already holds is reported during this call.
			Singleton<ResourceManager>.Instance.LoadAudio(PathConst.AUDIO + name);
		}

		private void OnResourceLoaded(BaseEvent evt)
		{
			string path = evt.Parameters as string;
			if (!path.StartsWith(PathConst.AUDIO))
			{
				return;
			}
			string name = path.Substring(PathConst.AUDIO.Length);
			List<Action<AudioClip>> list;
			if (!waiting.TryGetValue(name, out list))
			{
				return;
			}
			waiting.Remove(name);
			AudioClip clip = Singleton<ResourceManager>.Instance.GetAudio(path);
			if (clip == null)
			{
				Debug.LogWarning("audio " + path + " holds no clip");
				return;
			}
			clips[name] = clip;
			for (int i = 0; i < list.Count; i++)
			{
				list[i](clip);
			}
		}
	}
}
