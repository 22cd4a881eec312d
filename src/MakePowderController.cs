/*
 * Runs the powder-mixing step. At start, every active DOTweenPath under this object plays a fly-in
 * sound when it starts. An outside call to ThingMoveInDone enables pouring for milk, salt and
 * sugar. The third finished pour schedules flour, crumbs and chili to appear. Next3EnableDrag,
 * called from outside, makes those three pourable. The sixth pour brings in the spoon, whose mix
 * percentage drives the powder sprite frames. When mixing is done, the bowl is raised, a step-done
 * animation plays, and the next scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public enum MixType
{
	kMixerTypeDistance = 0,
	kMixerTypeTimed,
}

public class MakePowderController : MonoBehaviour {
	public Transform bowl;
	public Transform milk;
	public Transform salt;
	public Transform sugar;
	public Transform flour;
	public Transform crumbs;
	public Transform chili;
	public Transform spoon;
	public Transform powderMix;

	public Transform[] hideWhenMix;

	/// <summary>
	/// Counts finished pours across both batches. PourDone compares it against 3 and 6.
	/// </summary>
	private int doneStepCount;
	// Use this for initialization
	void Start () {
		AddOnStartEffectToCurrentActiveTweenPath ();
	}

	void AddOnStartEffectToCurrentActiveTweenPath()
	{
		// By default, GetComponentsInChildren skips inactive objects. That is why this runs again
		// after the second batch is activated.
		DOTweenPath[] pathes = transform.GetComponentsInChildren<DOTweenPath> ();

		foreach (var path in pathes)
		{
			path.onStart.AddListener (() => 
				{
					AudioManager.Instance.PlaySoundEffect ("Sound/ingredients_fly_in");
				});
		}
	}

	public void ThingMoveInDone()
	{
		MilkEnable ();
		SaltEnable ();
		SugarEnable ();
	}

	void PourDone(Transform tr)
	{
		
		doneStepCount++;
		// Example: milk, salt and sugar finish, so the count reaches 3 and the second batch
		// appears after 0.5 s. Flour, crumbs and chili finish, so the count reaches 6 and the
		// spoon comes in.
		if (doneStepCount >= 6)
		{
			SpoonIn ();
		}
		else if (doneStepCount == 3)
		{
			Invoke ("Next3StepActive", .5f);
		}
	}

	void MilkEnable()
	{
		var drag = EnableDragAndAddDoneEvent (milk);
		drag.pourStartEvent.AddListener (MilkStartAni);
		drag.pourWillDoneEvent.AddListener (MilkWillPourDone);
	}
	 
	void MilkStartAni(Transform milk)
	{
		AudioManager.Instance.PlaySoundEffect ("Sound/add water");
		milk.Find ("pourBefore").gameObject.SetActive (false);
		var pour = milk.Find ("pour");
		pour.gameObject.SetActive (true);
		var sprite = milk.Find ("pourSprite");
		sprite.gameObject.SetActive (true);
		pour.GetComponent<FrameAnimation> ().Play ();
		sprite.GetComponent<FrameAnimation> ().Play ();

		sprite.DOScale(new Vector3(1,1,1), .5f).OnComplete(() =>
			{
			});
	}

	void MilkWillPourDone(Transform milk)
	{
		//if there is no destory pourSprite, the final effect looks horrible because there is some small water windows is continue to filled
		Destroy (milk.Find ("pourSprite").gameObject);
	}

	DragToPour EnableDragAndAddDoneEvent(Transform tr)
	{
		var drag = tr.GetComponent<DragToPour> ();
		drag.Play ();
		drag.pourDidDoneEvent.AddListener (PourDone);
		return drag;
	}

	void SaltEnable()
	{
		EnableDragAndAddDoneEvent (salt);
	}

	void SugarEnable()
	{
		EnableDragAndAddDoneEvent (sugar);
	}

	void Next3StepActive()
	{
		FlourActive ();
		CrumbsActive ();
		ChiliActive ();

		AddOnStartEffectToCurrentActiveTweenPath ();
	}

	public void Next3EnableDrag()
	{
		Transform[] points = new []{flour, crumbs, chili};
		foreach (var point in points)
		{

			// Unassigned ingredients are skipped here, as they are in the three activation
			// methods.
			if (point)
			{
				EnableDragAndAddDoneEvent (point);
			}
		}
	}

	void FlourActive()
	{
		if (flour)
		{
			flour.gameObject.SetActive (true);
		}
	}

	void CrumbsActive()
	{
		if (crumbs)
		{
			crumbs.gameObject.SetActive (true);
		}
	}

	void ChiliActive()
	{
		if (chili)
		{
			chili.gameObject.SetActive (true);
		}
	}

	void SpoonIn()
	{
		AudioManager.Instance.PlaySoundEffect ("Sound/ingredients_fly_in");
		var spo = spoon.GetComponent<Spoon> ();
		spo.MoveIn (3);
		spo.mixCall.AddListener (MixCallBack);
		spo.mixDoneCall.AddListener (MixDone);

		// The hideWhenMix objects are removed on the first frame change of the powder sprite.
		powderMix.GetComponent<ChangeSpriteFrameByPercent> ().firstChangeEvent.AddListener (() =>
			{
				//must start from the last index
				for (int i = hideWhenMix.Length - 1; i >= 0; i--)
				{
					if (hideWhenMix [i])
					{
						Destroy (hideWhenMix [i].gameObject);
					}
				}
			});
	}

	void MixCallBack(float percent)
	{
		// The spoon reports mixing progress, and it is passed straight to the powder sprite to
		// pick its frame.
		powderMix.GetComponent<ChangeSpriteFrameByPercent> ().changePercent (percent);
	}

	void MixDone()
	{
		var spo = spoon.GetComponent<Spoon> ();
		spo.SpoonOut ();

		Sequence seq = DOTween.Sequence ();
		// The bowl scales to 1.15 and moves up 0.6 units relative to where it is, both over 0.5 s.
		// Only then does the step-done animation start.
		seq.Append (bowl.DOScale (new Vector3 (1.15f, 1.15f, 1), .5f))
			.Join (bowl.DOMove (new Vector3(0,.6f,0), .5f).SetRelative ())
			.OnComplete (() => 
				{
					ShowStepDoneAnimation ();
				});
	}

	void ShowStepDoneAnimation()
	{
		AudioManager.Instance.PlaySoundEffect ("Sound/cheer_star");
		GameObject go = (GameObject)Instantiate (Resources.Load("Prefabs/StepDoneAnimation"));
		if (go)
		{
			go.GetComponent<FrameAnimation> ().Play ();
			// After the celebration animation ends, the controller waits one more second before
			// changing to the CoatePowder scene.
			go.GetComponent<FrameAnimation> ().animationDone.AddListener (() => 
				{
					Invoke ("GoToNext", 1);
				});
		}
	}

	void GoToNext()
	{
		SceneController.ChangeToSceneWithFade ("CoatePowder", Color.white, 1);
	}

	public void GoToMenu()
	{
		SceneController.ChangeToSceneWithFade ("ChooseScene", new Color (1, 1, 1, .5f), 1);
	}
}
