using UnityEngine;

namespace Game.Manager
{
	/// <summary>
	/// A handle on one AudioSource that sits under the object it belongs to (an item or a view),
	/// so it follows that object and goes with it when it is destroyed. AudioManager creates,
	/// plays, stops and removes it; callers only keep it and pass it back.
	/// </summary>
	public class AudioPlayer : MonoBehaviour
	{
		/// <summary>The source that plays this player's clip.</summary>
		public AudioSource source;

		/// <summary>
		/// True when the sound is placed in the scene: AudioManager.UpdateAudioPlayers pans it and
		/// lowers it by its distance from the camera.
		/// </summary>
		public bool is3D;

		/// <summary>
		/// The clip name asked for last, or null after a stop. A clip that finishes loading is
		/// played only if it is still the one asked for.
		/// </summary>
		public string clipName;
	}
}
