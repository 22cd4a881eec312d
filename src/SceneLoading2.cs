/*
 * A persistent loading overlay driven in three coroutine stages. ShowLoading fades the canvas
 * group in, fades listener volume to 0 and raises OnLoadStart. LoadScene loads nextScene, unloads
 * unused assets and raises OnLoadEnd. RemoveLoading fades out, restores the volume, destroys the
 * object and raises OnRemoved. With isAutoLoad set, each stage starts the next. Otherwise other
 * code has to start LoadScene and RemoveLoading. The last Awake wins the static Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class SceneLoading2 : MonoBehaviour
{
	public static SceneLoading2 Instance;
	public CanvasGroup group;
	public float delay;
	public string nextScene;
	public float tweenTime = .5f;
	public bool isAutoLoad = false;

	AsyncOperation m_ao;
	private void Awake()
	{
		Instance = this;
		DontDestroyOnLoad (gameObject);
	}

	public IEnumerator ShowLoading()
	{
		// The overlay starts invisible and is only shown after delay.
		group.alpha = 0;
		yield return new WaitForSeconds (delay);
		DOTween.To (() => AudioListener.volume, x => AudioListener.volume = x, 0, tweenTime);
		yield return group.DOFade (1, tweenTime).WaitForCompletion ();

		if (OnLoadStart != null)
		{
			OnLoadStart ();
		}

		if (isAutoLoad)
		{
			StartCoroutine (LoadScene ());
		}
	}

	public IEnumerator LoadScene()
	{
		if (OnLoading != null)
		{
			OnLoading ();
		}
		m_ao = SceneManager.LoadSceneAsync (nextScene, LoadSceneMode.Single);
		while (!m_ao.isDone)
		{
			yield return 0;
		}
		m_ao = null;
		Resources.UnloadUnusedAssets ();

		if (OnLoadEnd != null)
		{
			OnLoadEnd ();
		}

		if(isAutoLoad)
		{
			StartCoroutine (RemoveLoading ());
		}
	}

	public IEnumerator RemoveLoading()
	{
		yield return group.DOFade (0, tweenTime).SetDelay (.2f).WaitForCompletion ();
		// The volume is restored from the int "audio" preference, which defaults to 1. A stored 1
		// gives full volume and 0 leaves it muted.
		DOTween.To (() => AudioListener.volume, x => AudioListener.volume = x, PlayerPrefs.GetInt("audio",1), tweenTime);
		Destroy (gameObject);
		// Destroy takes effect at the end of the frame, so OnRemoved handlers still run after this
		// call.
		if (OnRemoved != null)
		{
			OnRemoved ();
		}
	}

	void Update()
	{
		if (m_ao != null)
		{
			print ("Loading scene ..." + m_ao.progress);
		}
		else if (!string.IsNullOrEmpty (nextScene) && PluginManager.Instance.isIap)
		{
			Destroy (gameObject);
		}
	}

	public AsyncOperation asyncOperation { get { return m_ao; } }

	public event System.Action OnLoadStart;
	public event System.Action OnLoadEnd;
	public event System.Action OnRemoved;
	public event System.Action OnLoading;
}
