/*
 * Builds the eating scene from the choices stored in GlobalDataManager. For each of "side-dish",
 * "sauce" and "drink" that holds a non-negative index, Start loads the matching png from streaming
 * assets into a child "content" sprite and schedules the object to appear. The plate and the food
 * image are always shown, last in that staggered order. Completion needs both EatDone, sent
 * upwards by EatController, and DrinkDone. A star animation then plays and the eatAgain button
 * appears. Reset restores these flags and resets the child controllers for another round.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class EatLayerController : MonoBehaviour
{

	public Transform sideDishTransform;
	public Transform sauceTransform;
	public Transform drinkTransform;
	public Transform plateTransform;
	public RectTransform eatAgain;
	public Canvas canvas;

	private bool _eatDone = false;
	/// <summary>
	/// Starts true, so a scene without a drink only has to wait for eating; Reset recomputes it
	/// from the stored drink choice.
	/// </summary>
	private bool _drinkDone = true;

	public void Reset ()
	{
		_eatDone = false;
		_drinkDone = false;
		// int.Parse throws a FormatException if the stored value is not an integer; "-1" and other
		// negative values mean no drink was chosen.
		int drink = int.Parse (GlobalDataManager.GetData ("drink", "-1"));
		if (drink < 0) {
			_drinkDone = true;
		}

		EatController eat = GetComponentInChildren<EatController> ();
		if (eat) {
			eat.InitOrResetEatContent ();
		}

		TouchDrink drinkController = GetComponentInChildren<TouchDrink> ();
		if (drinkController) {
			drinkController.Reset ();
		}
		if (canvas) {
			// The button is scaled to zero to hide it until ShowEatAgain grows it back to full
			// size.
			GameObject.Find ("eatAgain").transform.localScale = Vector3.zero;
		}
	}

	void Start ()
	{
		// Each chosen item appears 0.5 s after the one before it; with all three chosen they
		// appear at 0.5, 1.0 and 1.5 s and the plate at 2.0 s, and with none the plate appears at
		// 0.5 s.
		float delay = 0.5f;
		if (canvas) {
			Debug.Log ("size:" + Camera.main.orthographicSize + "scalex:" +
			canvas.transform.localScale.x + "GameLayer scalex:" +
			transform.localScale.x);
		}
		int sideDish = int.Parse (GlobalDataManager.GetData ("side-dish", "-1"));
		if (sideDish >= 0) {
			Transform content = sideDishTransform.Find ("content");
			if (content) {
				string imagePath = FileUtil.streamingAssetPath + "Decoration/" + "side-dish/" + "side-dish" + sideDish + ".png";
				StartCoroutine (LoadTextureForSprite (imagePath, content.GetComponent<SpriteRenderer> (), new Vector2 (0.5f, 0.5f)));
			}
			ActiveGameObject (sideDishTransform.gameObject, delay);
			delay += 0.5f;
		}
		int sauce = int.Parse (GlobalDataManager.GetData ("sauce", "-1"));
		if (sauce >= 0) {
			Transform content = sauceTransform.Find ("content");
			if (content) {
				string imagePath = FileUtil.streamingAssetPath + "Decoration/" + "sauce/" + "sauce" + sauce + ".png";
				StartCoroutine (LoadTextureForSprite (imagePath, content.GetComponent<SpriteRenderer> (), new Vector2 (0.5f, 0.5f)));
			}
			ActiveGameObject (sauceTransform.gameObject, delay);
			delay += 0.5f;
		}
		int drink = int.Parse (GlobalDataManager.GetData ("drink", "-1"));
		if (drink >= 0) {
			_drinkDone = false;
			Transform content = drinkTransform.Find ("content");
			if (content) {
				string imagePath = FileUtil.streamingAssetPath + "Decoration/" + "drink/" + "drink" + drink + ".png";
				// The drink uses a low pivot (0.13 of its height) so the sprite is anchored near
				// its bottom.
				StartCoroutine (LoadTextureForSprite (imagePath, content.GetComponent<SpriteRenderer> (), new Vector2 (0.5f, 0.13f)));
			}
			ActiveGameObject (drinkTransform.gameObject, delay);
			delay += 0.5f;
		}
		int plate = int.Parse (GlobalDataManager.GetData ("plate", "-1"));
		if (plate >= 0) {
			string imagePath = FileUtil.streamingAssetPath + "Decoration/" + "plate/" + "plate" + plate + ".png";
			StartCoroutine (LoadTextureForSprite (imagePath, plateTransform.GetComponent<SpriteRenderer> (), new Vector2 (0.5f, 0.5f)));
		}
		Transform foodContent = plateTransform.Find ("content");
		if (foodContent) {
			string imagePath = FileUtil.streamingAssetPath + "Decoration/" + GlobalDataManager.getFoodName () + "0.png";
			StartCoroutine (LoadTextureForSprite (imagePath, foodContent.GetComponent<SpriteRenderer> (), new Vector2 (0.5f, 0.5f)));
		}
		// The plate is shown whatever was chosen, using the last delay value.
		ActiveGameObject (plateTransform.gameObject, delay);
	}

	private void ActiveGameObject (GameObject obj, float delay)
	{
		Sequence mySequence = DOTween.Sequence ();
		mySequence.AppendCallback (delegate {
			obj.SetActive (true);
			obj.GetComponent<DOTweenPath> ().DOPlay ();
			AudioManager.Instance.PlaySoundEffect ("Sound/ingredients_fly_in", 1);
			Debug.Log ("position:" + transform.position);
			Debug.Log ("scale:" + transform.localScale);
		});
		// Prepending the interval places the wait before the callback; obj must carry a
		// DOTweenPath, which the callback plays.
		mySequence.PrependInterval (delay);
	}

	void EatDone ()
	{
		// CheckComplete can send EatDone after every later tap, and this guard lets only the first
		// one count; DrinkDone has no guard, so each call runs the check again.
		if (!_eatDone) {
			_eatDone = true;
			CheckAllDone ();
		}
	}

	void DrinkDone ()
	{
		_drinkDone = true;
		CheckAllDone ();
	}

	void CheckAllDone ()
	{
		if (_eatDone && _drinkDone) {
			ShowStepDoneAnimation ();
			ShowEatAgain ();
		}
	} 

	void ShowEatAgain ()
	{
		if (eatAgain) {
			Sequence seq = DOTween.Sequence ();
			// Scaling and a full 360° spin run together for 0.5 s; FastBeyond360 makes the tween
			// do the whole turn instead of treating 360° as 0°.
			seq.Append (eatAgain.DOScale (1, 0.5f)).Join (
				eatAgain.DOLocalRotate (new Vector3 (0, 0, 360), 0.5f, RotateMode.FastBeyond360)
			);
		}
	}

	void ShowStepDoneAnimation ()
	{
		AudioManager.Instance.PlaySoundEffect ("Sound/cheer_star", 1);
		GameObject starAnimObj = (GameObject)Instantiate (Resources.Load ("Prefabs/StepDoneAnimation"));

		if (starAnimObj) {
			starAnimObj.GetComponent<FrameAnimation> ().Play ();
		}
	}

	private IEnumerator LoadTextureForSprite (string url, SpriteRenderer sr, Vector2 pivot, System.Action callBack = null)
	{
		WWW www = new WWW (url);
		yield return www;
		if (www.isDone) {
			Texture2D texture = www.textureNonReadable;
			// The sprite covers the whole loaded texture, and the caller chooses the pivot.
			sr.sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), pivot);
			sr.sprite.name = "name";
		}
		if (null != callBack) {
			// The callback runs after the load whether or not a sprite was assigned.
			callBack ();
		}
		www.Dispose ();
	}
}
