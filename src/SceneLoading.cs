/*
 * Shows a loading pause and then switches scenes once the plugin's network check calls back. It
 * waits for delay, flags ads as removed if the no-ads purchase is unlocked, plays a sound and
 * raises OnLoadStart. After five more seconds it raises OnLoading, loads nextScene, unloads unused
 * assets, raises OnLoadEnd and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneLoading : MonoBehaviour
{
	public float delay;
	public string nextScene;
	public float tweenTime = .5f;

	AsyncOperation m_ao;
	private void Awake()
	{
		// The coroutine has to outlive the single-mode scene load. Without this, the object would
		// be destroyed with the old scene, and OnLoadEnd would never fire.
		DontDestroyOnLoad (gameObject);
	}

	void Start()
	{
		PluginManager.Instance.AddNetworkCheckCallBack ((msg) => 
			StartCoroutine (Next()));
	}

	IEnumerator Next()
	{
		yield return new WaitForSeconds (delay);

		if (IAPManager.instance.isIAPUnlock (IAPManager.iapIDNOAds))
		{
			PluginManager.Instance.IsAdRemovedByIAP = true;
		}

		AudioManager.Instance.PlaySoundEffect ("Sound/loading");
		if (OnLoadStart != null)
		{
			OnLoadStart ();	
		}
		yield return new WaitForSeconds (5);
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
		Destroy (gameObject);
	}

	void Update()
	{
		if (m_ao != null)
		{
			// m_ao is set only while the load is running, so progress is logged only during that
			// window.
			Debug.Log ("loading progress:" + m_ao.progress);
		}
	}

	public event System.Action OnLoadStart;
	public event System.Action OnLoadEnd;
	public event System.Action OnLoading;
}
