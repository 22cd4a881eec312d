using UnityEngine;

public static class FileUtil
{
	public static string streamingAssetPath
	{
		// The trailing slash lets a file name be appended directly.
		get { return "file://" + Application.streamingAssetsPath + "/"; }
	}
}
