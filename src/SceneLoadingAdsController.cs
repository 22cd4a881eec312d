/*
 * Drives the SceneLoading2 on the same object. At start it subscribes to the load events and
 * begins the fade-in. When the fade-in finishes, it either loads nextScene through the loader or,
 * if no scene is set, removes the overlay and calls onLoadingDoneCall. After a load ends, the
 * overlay is removed when isAutoRemoveLoading is set.
 */
using UnityEngine;

[RequireComponent(typeof(SceneLoading2))]
public class SceneLoadingAdsController : MonoBehaviour
{
	public UnityEngine.Events.UnityAction onLoadingDoneCall;
	public AdType adType = AdType.kAdTypeAll;
	public bool isAutoRemoveLoading = true;

	SceneLoading2 m_loading;
	public string nextScene; 
	public bool isRestoreBanner = false;
	public bool isBannerAdVisibleBeforeLoading = false;

	public SceneLoading2 loading { get { return m_loading; } }
	// Use this for initialization
	void Start ()
	{
		m_loading = GetComponent<SceneLoading2> ();

		m_loading.OnLoadStart += OnLoadStart;
		m_loading.OnLoadEnd += OnLoadEnd;
		m_loading.StartCoroutine (m_loading.ShowLoading ());
	}
	void OnLoadStart()
	{
		// Both branches call LoadNextScene. Outside the editor, the only difference is the log
		// line.
		if (Application.platform == RuntimePlatform.OSXEditor || 
			Application.platform == RuntimePlatform.WindowsEditor)
		{
			LoadNextScene ();
		}
		else
		{
			Debug.Log ("SceneLoadingAdsController OnLoadStart");
			LoadNextScene ();
		}
	}

	void OnLoadEnd()
	{
		if (isAutoRemoveLoading)
		{
			m_loading.StartCoroutine (m_loading.RemoveLoading());
		}
	}

	void OnAdsRemoveHandler(AdType type)
	{
		// Only an ads-removed notice for the configured adType moves loading on.
		if (type == adType)
		{
			LoadNextScene ();
		}
	}

	void LoadNextScene()
	{
		// Detaches from the plugin's ads-removed event first, so a later notice cannot start a
		// second load.
		PluginManager.Instance.OnAdsRemoveHandler -= OnAdsRemoveHandler;
		if (string.IsNullOrEmpty (nextScene))
		{
			m_loading.StartCoroutine (m_loading.RemoveLoading ());
			if (onLoadingDoneCall != null)
			{
				onLoadingDoneCall ();
			}
		}
		else
		{
			// The loader's own nextScene is overwritten with this controller's before LoadScene
			// reads it.
			m_loading.nextScene = nextScene;
			m_loading.StartCoroutine (m_loading.LoadScene ());
		}

	}

	void OnDestroy()
	{
		if (isRestoreBanner && isBannerAdVisibleBeforeLoading)
		{
		}
	}
}
