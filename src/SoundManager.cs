/*
 * Singleton that maps configured names to clips and plays them as one-off sounds. Awake registers
 * the instance and builds the lookup, so it must run before any Play call. Play spawns a temporary
 * AudioSource with linear rolloff out to range.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour {
	[System.Serializable]
	public class AudioData {
		public string name;
		public AudioClip clip;
	}

	public AudioData[] data;

	private Dictionary<string, AudioClip> internalData = new Dictionary<string, AudioClip>();

	public static SoundManager instance;

	void Awake () {
		instance = this;

		for (int i = 0; i < data.Length; i++) {
			// Dictionary.Add throws on a repeated key, so every name in data must be unique.
			internalData.Add (data [i].name, data [i].clip);
		}
	}

	public static void Play(string audioName, Vector3 pos, float volume, float range){

		GameObject audioSource = new GameObject("AudioSource");
		AudioClip clip = null;
		// An unknown name leaves clip null; the source is still created and played.
		instance.internalData.TryGetValue (audioName, out clip);
		audioSource.AddComponent<AudioSource> ().clip = clip;
		// For example, volume 1.0 with effectsVolume 0.5 plays at 0.5.
		audioSource.GetComponent<AudioSource> ().volume = volume * Settings.effectsVolume;
		audioSource.GetComponent<AudioSource> ().rolloffMode = AudioRolloffMode.Linear;
		audioSource.GetComponent<AudioSource> ().maxDistance = range;
		audioSource.GetComponent<AudioSource> ().Play ();
		// Destroying the object after one second cuts off any longer clip.
		Destroy (audioSource, 1);
	}
}
