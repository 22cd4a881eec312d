// The start: does the engine's part. Builds a scene, presets PlayerPrefs, runs frames and turns typed commands into touches and button presses.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static void Main (string[] args)
	{
		// Arguments after the scene name are key=value string preferences, set before any scene
		// builder runs; only the first '=' splits, and an argument without one throws.
		foreach (var pair in args.Skip (1).Select (a => a.Split ('=', 2)))
			PlayerPrefs.SetString (pair [0], pair [1]);
		Open (args [0]);
		string line;
		while ((line = Console.ReadLine ()) != null)
			Do (line);
	}

	public static void Open (string scene)
	{
		Scenes.Register ();
		SceneManager.LoadScene (scene);
		// LoadScene only queues the load, and this frame runs the scene's builder, so the objects
		// exist before the first command is read.
		Host.Run (1);
	}

	public static void Do (string line)
	{
		var w = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		// Invariant culture, so "0.5" parses the same under any locale.
		float F (int i) => float.Parse (w [i], CultureInfo.InvariantCulture);
		switch (w.FirstOrDefault ()) {
		case "wait":
			// Seconds become frames at the fixed step: "wait 1" with a 0.02 s frame runs 50
			// frames.
			Host.Run ((int)Math.Round (F (1) / Time.deltaTime));
			break;
		case "tap":
			// A tap is a zero-frame drag: one pressed frame at the point, then the release.
			Touch (F (1), F (2), F (1), F (2), 0);
			break;
		case "drag":
			Touch (F (1), F (2), F (3), F (4), 10);
			break;
		case "press":
			// Calls the named public method on the first active behaviour whose type has one; the
			// words after the name are passed as string arguments, and null where they are
			// missing.
			var call = Resources.FindObjectsOfTypeAll<MonoBehaviour> ().Where (b => b.gameObject.activeInHierarchy)
				.Select (b => (b, method: b.GetType ().GetMethod (w [1]))).FirstOrDefault (c => c.method != null);
			if (call.method == null) {
				Console.WriteLine ("nothing has " + w [1]);
				break;
			}
			var result = call.method.Invoke (call.b, call.method.GetParameters ().Select ((p, i) => (object)w.ElementAtOrDefault (i + 2)).ToArray ());
			if (call.method.ReturnType != typeof (void))
				Console.WriteLine (w [1] + ": " + result);
			break;
		case "print":
			var g = Resources.FindObjectsOfTypeAll<GameObject> ().FirstOrDefault (o => o.name == w [1]);
			Console.WriteLine (g == null ? w [1] + ": none" : $"{g.name}: active {g.activeInHierarchy}, position {g.transform.position}, scale {g.transform.localScale}, sprite {g.GetComponent<SpriteRenderer> ()?.sprite?.name}");
			break;
		// A blank line has no first word and is ignored.
		case null:
			break;
		default:
			Console.WriteLine ("unknown command: " + line);
			break;
		}
	}

	// Press at the first point, move over the given frames to the second, release there.
	static void Touch (float x1, float y1, float x2, float y2, int frames)
	{
		// Runs frames+1 pressed frames: with 10, a drag from x 100 to 200 moves 10 pixels a frame,
		// and Max keeps a tap from dividing by zero.
		for (int i = 0; i <= frames; i++) {
			Host.Mouse (x1 + (x2 - x1) * i / Math.Max (frames, 1), y1 + (y2 - y1) * i / Math.Max (frames, 1), true);
			Host.Run (1);
		}
		// The release gets a frame of its own, so scripts see the button go up.
		Host.Mouse (x2, y2, false);
		Host.Run (1);
	}
}
