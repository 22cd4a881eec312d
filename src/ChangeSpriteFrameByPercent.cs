/*
 * Shows one sprite of a sequence, picked by a percent from 0 to 1, and raises firstChangeEvent
 * once, on the first call.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent (typeof (SpriteRenderer))]
public class ChangeSpriteFrameByPercent : MonoBehaviour
{
	public Sprite[] sprites;
	public UnityEvent firstChangeEvent = new UnityEvent ();
	bool _changed;

	public void changePercent (float percent)
	{
		if (!_changed)
		{
			_changed = true;
			firstChangeEvent.Invoke ();
		}
		// Rounds to the nearest index: with five sprites, 0.6 gives round(2.4) = 2, and a percent
		// outside 0 to 1 indexes out of range.
		GetComponent<SpriteRenderer> ().sprite = sprites [Mathf.RoundToInt (percent * (sprites.Length - 1))];
	}
}
