/*
 * Keeps at most one transparent Image object named BlockLayer: Show creates it only when none is
 * alive, and Remove destroys it after the given delay in seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public static class BlockLayer
{
	static GameObject _layer;

	public static void Show ()
	{
		if (!_layer)
		{
			_layer = new GameObject ("BlockLayer");
			_layer.AddComponent<Image> ().color = new Color (0, 0, 0, 0);
		}
	}

	public static void Remove (float delay)
	{
		Object.Destroy (_layer, delay);
	}
}
