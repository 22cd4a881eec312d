/*
 * Shows each sprite of frames in turn for frameTime seconds, then raises animationDone: three
 * frames at the default 0.1 s finish after 0.3 s. Each call to Play starts another independent
 * run.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent (typeof (SpriteRenderer))]
public class FrameAnimation : MonoBehaviour
{
	public Sprite[] frames;
	public float frameTime = .1f;
	public UnityEvent animationDone = new UnityEvent ();

	public void Play ()
	{
		StartCoroutine (PlayFrames ());
	}

	IEnumerator PlayFrames ()
	{
		foreach (Sprite frame in frames)
		{
			GetComponent<SpriteRenderer> ().sprite = frame;
			yield return new WaitForSeconds (frameTime);
		}
		animationDone.Invoke ();
	}
}
