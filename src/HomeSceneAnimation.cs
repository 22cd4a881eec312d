/*
 * Plays the home screen intro. Three food objects fly in along paths while scaling up, started
 * half a second apart in the order food0, food2, food1. The logo animator is triggered at two
 * seconds. From six seconds on, a random food child hops every five seconds. In the editor,
 * PlayerPrefs are also wiped on each start.
 */
using UnityEngine;
using DG.Tweening;

public class HomeSceneAnimation : MonoBehaviour
{
	[System.Serializable]
	public class ActionParams
	{
		[SerializeField]public Transform t;
		[SerializeField]public Vector3[] pts;
	}
	public ActionParams food0;
	public ActionParams food1;
	public ActionParams food2;
	// Use this for initialization
	void Start ()
	{
		Invoke("Food0Action", .5f);
		Invoke("Food2Action", 1f);
		Invoke("Food1Action", 1.5f);
		Invoke("LogoAction", 2f);
		Invoke("FoodRandomJump", 6f);
		if (Application.platform == RuntimePlatform.OSXEditor || 
		    Application.platform == RuntimePlatform.WindowsEditor)
		{
			PlayerPrefs.DeleteAll();
		}
	}

	void Food2Action()
	{
		scaleAndBezierAction(food2.t, food2.pts, 1f);

		AudioManager.Instance.PlaySoundEffect ("Sound/ingredients_fly_in");
	}
	void Food0Action()
	{
		AudioManager.Instance.volume = 1f;
		scaleAndBezierAction(food0.t, food0.pts,1f);

		AudioManager.Instance.PlaySoundEffect ("Sound/ingredients_fly_in");
	}
	void Food1Action()
	{
		scaleAndBezierAction(food1.t, food1.pts, 1f);

		AudioManager.Instance.PlaySoundEffect ("Sound/ingredients_fly_in");
	}

	void LogoAction()
	{
		GameObject go = GameObject.Find ("logo");
		if (go)
		{
			var animator = go.GetComponent<Animator> ();
			animator.SetTrigger ("LogoIn");
			AudioManager.Instance.PlaySoundEffect ("Sound/ingredients_fly_in");
		}
	}

	/// <summary>
	/// Activates the object first, because it may start hidden. The path and the scale to 1 are
	/// joined in one sequence so both run together over the same duration. The path runs as a
	/// Catmull-Rom curve through pts.
	/// </summary>
	void scaleAndBezierAction(Transform t, Vector3[] pts, float duration)
	{
		t.gameObject.SetActive (true);
		var seq = DOTween.Sequence ();
		seq.Append (t.DOPath (pts, duration, PathType.CatmullRom, PathMode.Sidescroller2D, 5, Color.green));
		seq.Join (t.DOScale (1f, duration));
	}

	void FoodRandomJump()
	{
		// The int Range excludes its upper bound, so i is 0, 1 or 2, which matches children named
		// food0 to food2. The next hop is scheduled only when the child is found, so a missing
		// child ends the chain.
		int i = Random.Range (0, 3);
		var t = transform.Find ("food" + i);
		if (t)
		{
			// The jump targets the object's own position, so it hops twice in place and lands
			// where it started.
			t.DOJump (t.transform.position, .15f, 2, 1f);
			Invoke ("FoodRandomJump", 5);
		}
	}
}
