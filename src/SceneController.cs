/*
 * Changes scene behind a coloured Image kept across the load. It fades in over half the duration,
 * requests the load, fades out over the other half and is then destroyed; with a duration of 1,
 * the load is requested at 0.5 s and the layer removed at 1 s.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public static class SceneController
{
	public static void ChangeToSceneWithFade (string scene, Color color, float duration)
	{
		GameObject layer = new GameObject ("FadeLayer");
		Object.DontDestroyOnLoad (layer);
		layer.AddComponent<Image> ().color = color;
		CanvasGroup group = layer.AddComponent<CanvasGroup> ();
		group.alpha = 0;
		DOTween.Sequence ().Append (group.DOFade (1, duration / 2))
			.AppendCallback (() => SceneManager.LoadScene (scene))
			.Append (group.DOFade (0, duration / 2))
			.OnComplete (() => Object.Destroy (layer));
	}
}
