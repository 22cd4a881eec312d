/*
 * Runs whole scenes through the console harness and checks what they print. Each test calls Start
 * with a scene name, key=value presets and a script of tap, drag, wait, print and press commands,
 * then matches the printed lines. Start resets the shared writer, stdin, PlayerPrefs and the
 * plugin flags, so saved state from one test can't reach the next. Program.Do and Program.Open
 * keep running in the scene that is already loaded and write to the same writer. Parallel runs are
 * switched off because the console, the static writer and the loaded scene are shared.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class JobTests
{
	/// <summary>
	/// Twenty taps on a grid of five columns and four rows, then a one-second wait so the results
	/// settle before anything is printed.
	/// </summary>
	const string Bites = "tap 235 180\ntap 285 180\ntap 335 180\ntap 385 180\ntap 405 180\ntap 235 230\ntap 285 230\ntap 335 230\ntap 385 230\ntap 405 230\n" +
		"tap 235 280\ntap 285 280\ntap 335 280\ntap 385 280\ntap 405 280\ntap 235 300\ntap 285 300\ntap 335 300\ntap 385 300\ntap 405 300\nwait 1\n";
	/// <summary>
	/// A single tap at one spot; EatTheDishAndDrink sends it once alone, so eatParticle can be
	/// printed mid-way, and then twice more.
	/// </summary>
	const string Sip = "tap 550 340\n";

	// Runs the start as a user does: the scene with its presets, then typed commands; returns what it printed.
	static StringWriter output;

	/// <summary>
	/// Every call replaces the static writer, so later reads of that field see only this run plus
	/// any Program.Do calls made after it; PlayerPrefs are wiped before Main, so the args are the
	/// only saved state.
	/// </summary>
	static string Start (string input, params string[] args)
	{
		output = new StringWriter ();
		Console.SetOut (output);
		Console.SetIn (new StringReader (input));
		PlayerPrefs.DeleteAll ();
		PluginManager.Instance.IsAdRemovedByIAP = false;
		PluginManager.netAvailable = true;
		Program.Main (args);
		return output.ToString ();
	}

	/// <summary>
	/// Anchors the escaped text at both ends of a line in Multiline mode, so Count(text, "sound
	/// Sound/eat") skips longer lines that merely start with it; the optional \r allows CRLF
	/// output.
	/// </summary>
	static int Count (string output, string line) { return Regex.Matches (output, "^" + Regex.Escape (line) + "\r?$", RegexOptions.Multiline).Count; }

	[Fact]
	public void EatTheDishAndDrink ()
	{
		// The plate and drink presets are 0 while printed items are expected hidden; the script
		// eats every bite, sips three times, checks the retry button, presses Reset, then eats and
		// drinks a second meal.
		var output = Start ("wait 1.2\nprint drink\nprint plate\nwait 2.5\nprint content\n" + Bites + "print eatAgain\n" + Sip + "print eatParticle\n" + Sip + Sip +
			"wait 1\nprint eatAgain\nprint eatParticle\npress Reset\nprint eatAgain\n" + Bites + Sip + Sip + Sip + "wait 1\n", "Eat", "food=chicken", "plate=0", "side-dish=0", "sauce=0", "drink=0");
		Assert.Contains ("drink: active False", output);
		Assert.Contains ("plate: active False", output);
		Assert.Equal (4, Count (output, "sound Sound/ingredients_fly_in"));
		Assert.Contains ("content: active True, position (-2.20, -1.30, 0.00), scale (1.00, 1.00, 1.00), sprite name", output);
		Assert.Contains ("eatParticle: active True", output);
		Assert.Contains ("eatParticle: none", output);
		// eatAgain must also print at zero scale both before this full-size line and after it, the
		// latter once Reset hides it again.
		var shown = output.IndexOf ("eatAgain: active True, position (0.00, 1.80, 0.00), scale (1.00, 1.00, 1.00)");
		Assert.True (output.IndexOf ("scale (0.00, 0.00, 0.00)") < shown);
		Assert.True (output.LastIndexOf ("scale (0.00, 0.00, 0.00)") > shown);
		// The shown animation is expected to leave the button at a full turn of exactly 360, not
		// 0.
		Assert.Equal (360, GameObject.Find ("eatAgain").transform.localEulerAngles.z);
		// One cheer and one step-done sprite per finished meal; two meals give two of each.
		Assert.Equal (2, Count (output, "sound Sound/cheer_star"));
		Assert.Equal (2, Resources.FindObjectsOfTypeAll<GameObject> ().Count (g => g.name == "StepDoneAnimation(Clone)" && g.GetComponent<SpriteRenderer> ().sprite));
	}

	[Fact]
	public void EatRules ()
	{
		// No drink chosen: eating alone finishes the meal, once; a few bites stay above the 15% line.
		var log = Start ("wait 3.5\nprint sideDish\ntap 235 180\ntap 285 180\nwait 1\n", "Eat", "food=chicken");
		Assert.Contains ("sideDish: active False", log);
		// The log gives the opaque pixels left and the starting count; with init 10000, the two
		// bites must leave at least 1500, so the meal is not yet done.
		var count = Regex.Match (log, "_currentNonAlpha:(\\d+)init:(\\d+)");
		Assert.True (int.Parse (count.Groups [1].Value) >= .15f * int.Parse (count.Groups [2].Value));
		Assert.Equal (0, Count (log, "sound Sound/cheer_star"));
		// With a UI object selected the tap is expected to be ignored: only the two earlier bites
		// count toward the two eat sounds.
		EventSystem.current.currentSelectedGameObject = GameObject.Find ("eatAgain");
		Program.Do ("tap 335 180");
		// Cleared so the following taps count as bites again.
		EventSystem.current.currentSelectedGameObject = null;
		Assert.Equal (2, Count (output.ToString (), "sound Sound/eat"));
		// Each completion check frees the textures it reads the canvas into.
		int textures = Texture.live.Count;
		// Two full grids finish the meal; the writer keeps growing, so the cheer count covers the
		// whole test.
		foreach (var line in (Bites + Bites).Split ('\n'))
			Program.Do (line);
		Assert.Equal (1, Count (output.ToString (), "sound Sound/cheer_star"));
		// An equal live count shows each readback texture was released.
		Assert.Equal (textures, Texture.live.Count);
	}

	[Fact]
	public void EatTheSpriteOnTheCpu ()
	{
		var picture = Path.Combine (Application.streamingAssetsPath, "Decoration/sauce/sauce0.png");
		var log = Start ("press getCompletePercent\ntap 320 240\npress getCompletePercent\ntap 320 240\ntap 100 100\npress getCompletePercent\n" +
			"press SetEatSpritePath " + picture + "\npress getCompletePercent\ntap 320 240\npress getCompletePercent\n", "EatSprite");
		// Reads the order: empty sprite, one bite, a miss, a new picture, a bite on it.
		var percents = Regex.Matches (log, "getCompletePercent: (.*)").Select (m => float.Parse (m.Groups [1].Value)).ToArray ();
		Assert.Equal (0, percents [0]);
		Assert.InRange (percents [1], .001f, .1f);
		// The tap at 100 100 misses the sprite, so the percent stays the same.
		Assert.Equal (percents [1], percents [2]);
		// Loading a new picture resets progress to zero.
		Assert.Equal (0, percents [3]);
		// The same bite removes the same pixels on an 80×80 picture instead of 200×200: 1% there
		// becomes 6.25% here, compared to 3 decimal places.
		Assert.Equal (percents [1] * 200 * 200 / (80 * 80), percents [4], 3);
		Assert.Equal (80, GameObject.Find ("sprite").GetComponent<Renderer> ().material.mainTexture.width);
	}

	[Fact]
	public void EatSpriteKeepsItsPictureOnBadInput ()
	{
		// Sends a bite, then a texture command with no argument, a path command with none and a
		// path to a missing file, each expected to log its failure.
		var log = Start ("tap 320 240\npress getCompletePercent\npress SetEatTex\npress SetEatSpritePath\npress SetEatSpritePath /missing.png\npress getCompletePercent\n", "EatSprite");
		Assert.Contains ("SetEatTex is null", log);
		Assert.Contains ("setEatSpritePath failed", log);
		Assert.Contains ("EatSpritePath:/missing.png not exist!", log);
		// Compared as strings, so the percent after the failed loads must print exactly as before.
		var percents = Regex.Matches (log, "getCompletePercent: (.*)").Select (m => m.Groups [1].Value).ToArray ();
		Assert.NotEqual ("0", percents [0]);
		Assert.Equal (percents [0], percents [1]);
	}

	[Fact]
	public void MakeTheCoatingPowder ()
	{
		// The first milk drag stops short and must return to its place; later drags pour milk and
		// flour into the bowl, bring the spoon and stir left and right.
		var log = Start ("wait 1.5\ndrag 100 360 100 200\nwait 0.5\nprint milk\ndrag 100 360 320 120\nwait 0.5\nprint pourSprite\nwait 1.2\nprint pourSprite\n" +
			"drag 320 390 320 120\nwait 2\nprint flour\ndrag 540 360 320 120\nwait 4\nprint flour\ndrag 100 360 320 120\ndrag 320 390 320 120\nwait 2\nprint spoon\n" +
			"drag 540 360 320 120\nwait 2.5\nprint spoon\ndrag 320 120 420 120\nprint milk\nprint powderMix\ndrag 420 120 220 120\nwait 1.5\nprint bowl\nwait 2\n", "MakePowder");
		Assert.Equal (7, Count (log, "sound Sound/ingredients_fly_in"));
		Assert.Contains ("milk: active True, position (-2.20, 1.20, 0.00)", log);
		Assert.Equal (1, Count (log, "sound Sound/add water"));
		Assert.Contains ("pourSprite: active True, position (0.00, -1.20, 0.00), scale (1.00, 1.00, 1.00)", log);
		Assert.Contains ("pourSprite: none", log);
		Assert.Contains ("flour: active False", log);
		Assert.Contains ("flour: active True, position (-2.20, 1.20, 0.00)", log);
		Assert.Contains ("spoon: active True, position (4.00, -1.00, -1.00)", log);
		Assert.Contains ("spoon: active True, position (0.00, -1.20, -1.00)", log);
		Assert.Contains ("milk: none", log);
		Assert.Contains ("sprite powderMix1", log);
		Assert.Contains ("bowl: active True, position (0.00, -0.60, 0.00), scale (1.15, 1.15, 1.00)", log);
		// The cheer must play, and before the switch to the next scene.
		Assert.InRange (log.IndexOf ("sound Sound/cheer_star"), 0, log.IndexOf ("scene CoatePowder"));
		Assert.EndsWith ("scene CoatePowder\n", log);
		// A fresh run checks the menu button separately.
		Assert.EndsWith ("scene ChooseScene\n", Start ("press GoToMenu\nwait 1\n", "MakePowder"));
	}

	[Fact]
	public void HomeIntro ()
	{
		// Set before Start, so the final assert shows the scene put the volume back to 1.
		AudioManager.Instance.volume = .5f;
		// The audio=0 preset must end up stored as the audio pref.
		var log = Start ("wait 0.4\nprint food0\nwait 2.1\nprint food0\nprint food1\nprint food2\nwait 3.6\n", "Home", "audio=0");
		Assert.Contains ("food0: active False", log);
		Assert.Contains ("food0: active True, position (-2.00, -1.00, 0.00), scale (1.00, 1.00, 1.00)", log);
		Assert.Contains ("food1: active True, position (-0.00, -1.20, 0.00), scale (1.00, 1.00, 1.00)", log);
		Assert.Contains ("food2: active True, position (2.00, -1.00, 0.00), scale (1.00, 1.00, 1.00)", log);
		// The logo trigger fires between two fly-in sounds.
		Assert.Contains ("sound Sound/ingredients_fly_in\nlogo animator trigger LogoIn\nsound Sound/ingredients_fly_in", log);
		Assert.Equal (1, AudioManager.Instance.volume);
		Assert.Equal (0, PlayerPrefs.GetInt ("audio", 1));
		Transform food0 = GameObject.Find ("food0").transform, food1 = GameObject.Find ("food1").transform, food2 = GameObject.Find ("food2").transform;
		// Right after the script at least one food is still off its resting height, so one more
		// second must bring all three to rest.
		Assert.True (food0.position.y > -1 || food1.position.y > -1.2f || food2.position.y > -1);
		Program.Do ("wait 1");
		// Vector3 formatting prints the centre food's x as -0.00.
		Assert.Equal ("(-2.00, -1.00, 0.00) (-0.00, -1.20, 0.00) (2.00, -1.00, 0.00)", food0.position + " " + food1.position + " " + food2.position);
	}

	[Fact]
	public void LoadingScreen ()
	{
		// Opened directly, without Start, so the timers begin at this scene's own time.
		Program.Open ("Loading");
		var loading = GameObject.Find ("Loading").GetComponent<SceneLoading> ();
		string events = "";
		float opened = Time.time;
		loading.OnLoadStart += () => events += "start " + (Time.time - opened).ToString ("F1") + ";";
		loading.OnLoading += () => events += "loading " + (Time.time - opened).ToString ("F1") + ";";
		loading.OnLoadEnd += () => events += "end;";
		Program.Do ("wait 7");
		// Load starts after 1 second, the loading event follows 5 seconds later, and the end event
		// has no timing.
		Assert.Equal ("start 1.0;loading 6.0;end;", events);
		Assert.Null (GameObject.Find ("Loading"));
		Assert.True (GameObject.Find ("logo"));
		// With no noads preset the flag stays as Start left it; a rerun with noads=1 must set it.
		Assert.False (PluginManager.Instance.IsAdRemovedByIAP);
		Assert.Contains ("sound Sound/loading\nscene Home\n", Start ("wait 7\n", "Loading", "noads=1"));
		Assert.True (PluginManager.Instance.IsAdRemovedByIAP);
	}

	[Fact]
	public void LoadingOverlay ()
	{
		Start ("wait 0.8\n", "LoadingOverlay", "next=Home");
		var overlay = GameObject.Find ("LoadingOverlay");
		bool removed = false;
		overlay.GetComponent<SceneLoading2> ().OnRemoved += () => removed = true;
		// At 0.8 seconds the overlay and the listener volume are expected to be mid-fade.
		Assert.InRange (overlay.GetComponent<CanvasGroup> ().alpha, .1f, .9f);
		Assert.InRange (AudioListener.volume, .1f, .9f);
		Program.Do ("wait 1.5");
		Assert.True (GameObject.Find ("logo"));
		// The destroyed overlay compares as false through Unity's null check.
		Assert.False (overlay);
		Assert.True (removed);
		Assert.Equal (1, AudioListener.volume);
		// Without a next scene the overlay only logs completion and changes no scene.
		var log = Start ("wait 2\n", "LoadingOverlay");
		Assert.Contains ("loading done", log);
		Assert.DoesNotContain ("scene Home", log);
		Assert.Null (GameObject.Find ("LoadingOverlay"));
	}

	/// <summary>
	/// A button counts as greyed out when its Image no longer takes raycasts.
	/// </summary>
	static bool Grey (string button) { return GameObject.Find (button).GetComponent<Image> ().raycastTarget == false; }

	[Fact]
	public void Shop ()
	{
		// The unlockfoods preset makes the food purchase report already bought; the no-ads
		// purchase is not ready and shows the block layer, which is gone 2.1 seconds later.
		var log = Start ("wait 2.5\nprint title\nprint allDecorations\nprint noAds\nprint unlockAll\npress UnlockAllFood\npress UnlockNoAds\nprint BlockLayer\nwait 2.1\nprint BlockLayer\npress Restore\n", "Shop", "unlockfoods=1");
		Assert.Equal (3, Count (log, "sound Sound/ingredients_fly_in"));
		Assert.Contains ("title: active True, position (0.00, -40.00, 0.00)", log);
		Assert.Contains ("allDecorations: active True, position (170.00, 0.00, 0.00)", log);
		Assert.Contains ("noAds: active True, position (0.00, 150.00, 0.00)", log);
		Assert.Contains ("unlockAll: active True, position (0.00, 300.00, 0.00)", log);
		Assert.Contains ("dialog: You've already purchased the items.\ndialog: Purchase not ready.\nBlockLayer: active True", log);
		Assert.Contains ("BlockLayer: none", log);
		Assert.True (Grey ("allFoods"));
		Assert.Equal (new [] { false, false, false }, new [] { Grey ("allDecorations"), Grey ("noAds"), Grey ("unlockAll") });
		Assert.Equal (0, PlayerPrefs.GetInt ("noads"));
		// With the network off, a purchase must stop at the connection dialog.
		PluginManager.netAvailable = false;
		Program.Do ("press UnlockAllDecorations");
		Assert.EndsWith ("dialog: Please connect to internet and try again!\n", output.ToString ());
		// Owning no-ads plus restored decorations, with foods already bought, must also record
		// unlockall as 1.
		PluginManager.Instance.Paid ("noads");
		PluginManager.Instance.Restored (new [] { "unlockdecorations" });
		Assert.True (Grey ("noAds") && Grey ("allDecorations") && PluginManager.Instance.IsAdRemovedByIAP);
		Assert.Equal (1, PlayerPrefs.GetInt ("unlockall"));
		Program.Do ("press Back");
		Program.Do ("wait 0.1");
		Assert.EndsWith ("shop closed\n", output.ToString ());
		// A fresh shop: buying unlockall must grey every button and store all four prefs as 1, a
		// sum of 4.
		Start ("wait 0.1\n", "Shop");
		PluginManager.Instance.Paid ("unlockall");
		Assert.True (Grey ("allFoods") && Grey ("allDecorations") && Grey ("noAds") && Grey ("unlockAll"));
		Assert.Equal (4, new [] { "unlockall", "unlockfoods", "unlockdecorations", "noads" }.Sum (id => PlayerPrefs.GetInt (id)));
	}
}
