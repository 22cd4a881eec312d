/*
 * Moves a spoon into place and lets the player stir it by dragging. It reports progress from 0 to
 * 1 through mixCall and fires mixDoneCall once the required amount is reached, after which
 * stirring stops until MoveIn is called again. SpoonOut returns the spoon to where MoveIn found
 * it.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class Spoon : MonoBehaviour
{
	public MixType mixType = MixType.kMixerTypeDistance;
	public Vector3 inPosition;
	public UnityEvent<float> mixCall = new UnityEvent<float> ();
	public UnityEvent mixDoneCall = new UnityEvent ();

	float _mixAmount;
	float _mixed;
	bool _canMix;
	bool _mixing;
	Vector3 _outPosition;
	Vector3 _lastTouch;

	// amount: how far (world units) or how long (seconds) the spoon must stir.
	public void MoveIn (float amount)
	{
		_mixAmount = amount;
		_outPosition = transform.position;
		transform.DOMove (inPosition, .5f).OnComplete (() => _canMix = true);
	}

	public void SpoonOut ()
	{
		_canMix = false;
		transform.DOMove (_outPosition, .5f);
	}

	void Update ()
	{
		if (!_canMix)
		{
			return;
		}
		Vector3 touch = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		if (Input.GetMouseButtonDown (0) && DragToPour.Touches (transform))
		{
			_mixing = true;
		}
		else if (_mixing)
		{
			transform.position += touch - _lastTouch;
			// Distance mode adds the pointer's travel, and any other mode adds one frame's time:
			// with amount 3 in distance mode, moving 0.5 units a frame finishes after 6 frames.
			_mixed += mixType == MixType.kMixerTypeDistance ? (touch - _lastTouch).magnitude : Time.deltaTime;
			float percent = Mathf.Min (1, _mixed / _mixAmount);
			mixCall.Invoke (percent);
			if (percent >= 1)
			{
				_canMix = false;
				mixDoneCall.Invoke ();
			}
		}
		_lastTouch = touch;
		// Releasing the button ends the stir, so stirring again needs a new press on the spoon.
		_mixing &= Input.GetMouseButton (0);
	}
}
