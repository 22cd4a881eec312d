/*
 * Lets the player drag an object after Play and pours it when it is released near the target. A
 * release within pourDistance of the target starts a timed pour that raises the start, will-done
 * and did-done events and blocks dragging until Play is called again. A release farther away
 * tweens the object back to where Play found it, when touchEndHandleType asks for that.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class DragToPour : MonoBehaviour
{
	public Transform target;
	public TouchEndHandleType touchEndHandleType = TouchEndHandleType.kTouchEndHandleTypeBackToStart;
	public float pourDistance = 1;
	public float pourTime = 1.5f;
	public UnityEvent<Transform> pourStartEvent = new UnityEvent<Transform> ();
	public UnityEvent<Transform> pourWillDoneEvent = new UnityEvent<Transform> ();
	public UnityEvent<Transform> pourDidDoneEvent = new UnityEvent<Transform> ();

	bool _canDrag;
	bool _dragging;
	Vector3 _startPosition;
	Vector3 _lastTouch;

	public void Play ()
	{
		_canDrag = true;
		_startPosition = transform.position;
	}

	void Update ()
	{
		if (!_canDrag)
		{
			return;
		}
		Vector3 touch = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		// A drag begins only on a press whose ray hits this object's own collider.
		if (Input.GetMouseButtonDown (0) && Touches (transform))
		{
			_dragging = true;
		}
		else if (_dragging)
		{
			// Follows the pointer by its world-space move since the last frame rather than
			// snapping to it, so the grab offset is kept.
			transform.position += touch - _lastTouch;
		}
		// Updated every frame, even before a drag, so the first drag frame adds no jump.
		_lastTouch = touch;

		if (_dragging && Input.GetMouseButtonUp (0))
		{
			_dragging = false;
			// Measured from the target's centre; the default of 1 means within one world unit.
			if ((transform.position - target.position).magnitude < pourDistance)
			{
				StartCoroutine (Pour ());
			}
			else if (touchEndHandleType == TouchEndHandleType.kTouchEndHandleTypeBackToStart)
			{
				transform.DOMove (_startPosition, .3f);
			}
		}
	}

	// Whether the touch is on tr's collider.
	public static bool Touches (Transform tr)
	{
		RaycastHit hit;
		return Physics.Raycast (Camera.main.ScreenPointToRay (Input.mousePosition), out hit) && hit.transform == tr;
	}

	IEnumerator Pour ()
	{
		_canDrag = false;
		pourStartEvent.Invoke (transform);
		// With the default 1.5 s, will-done fires at 1.3 s and did-done at 1.5 s.
		yield return new WaitForSeconds (pourTime - .2f);
		pourWillDoneEvent.Invoke (transform);
		yield return new WaitForSeconds (.2f);
		pourDidDoneEvent.Invoke (transform);
	}
}
