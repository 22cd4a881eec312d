/*
 * Counts sips. While sips remain, each mouse release over the drink's collider plays the drink
 * sound, and the last one sends DrinkDone to this object and its parents; Reset refills the count
 * to sips.
 */
using UnityEngine;

public class TouchDrink : MonoBehaviour
{
	public int sips = 3;
	int _sipsLeft;

	void Start ()
	{
		Reset ();
	}

	public void Reset ()
	{
		_sipsLeft = sips;
	}

	void Update ()
	{
		if (_sipsLeft > 0 && Input.GetMouseButtonUp (0) && DragToPour.Touches (transform))
		{
			_sipsLeft--;
			AudioManager.Instance.PlaySoundEffect ("Sound/drink");
			if (_sipsLeft == 0)
			{
				SendMessageUpwards ("DrinkDone");
			}
		}
	}
}
