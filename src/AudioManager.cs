/*
 * Lazily creates a single AudioManager on an object of its own, kept across scene loads, with an
 * AudioSource. It plays Resources clips as one-shots at the given volume times the manager's
 * volume, for example 0.5 × 0.8 = 0.4.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	static AudioManager _instance;
	public float volume = 1;

	public static AudioManager Instance
	{
		get
		{
			// This is Unity's null check, so a destroyed instance is replaced on the next access.
			if (!_instance)
			{
				GameObject go = new GameObject ("AudioManager");
				DontDestroyOnLoad (go);
				go.AddComponent<AudioSource> ();
				_instance = go.AddComponent<AudioManager> ();
			}
			return _instance;
		}
	}

	public void PlaySoundEffect (string path, float volume = 1)
	{
		GetComponent<AudioSource> ().PlayOneShot ((AudioClip)Resources.Load (path), volume * this.volume);
	}
}
