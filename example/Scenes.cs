// What the game's scene files hold: objects, components, inspector fields, event wiring, prefabs and blank placeholder art.
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	/// <summary>
	/// Fills the host's table of scene builders: when a load of that name is processed, every root
	/// object not kept across loads has just been destroyed, and the matching builder rebuilds the
	/// scene from nothing.
	/// </summary>
	public static void Register ()
	{
		Host.scenes ["Loading"] = () => {
			Camera ();
			var loading = Make ("Loading").AddComponent<SceneLoading> ();
			loading.delay = 1;
			loading.nextScene = "Home";
		};
		Host.scenes ["LoadingOverlay"] = () => {
			Camera ();
			var overlay = Make ("LoadingOverlay");
			var loading = overlay.AddComponent<SceneLoading2> ();
			loading.group = overlay.AddComponent<CanvasGroup> ();
			loading.delay = .5f;
			var ads = overlay.AddComponent<SceneLoadingAdsController> ();
			// Read when the scene is built, so a next=... program argument chooses it; when it is
			// unset this is an empty string.
			ads.nextScene = PlayerPrefs.GetString ("next");
			ads.onLoadingDoneCall = () => Debug.Log ("loading done");
		};
		Host.scenes ["Home"] = () => {
			Camera ();
			var home = Make ("Home").AddComponent<HomeSceneAnimation> ();
			// Each food starts hidden: inactive, scaled to zero and placed at y -3, with its path
			// points handed over unchanged.
			home.food0 = Food (home, "food0", -4, new Vector3 (-3, 0), new Vector3 (-2, -1));
			home.food1 = Food (home, "food1", 0, new Vector3 (.5f, 0), new Vector3 (0, -1.2f));
			home.food2 = Food (home, "food2", 4, new Vector3 (3, 0), new Vector3 (2, -1));
			Sprite ("logo", null, 0, 1.2f).AddComponent<Animator> ();
		};
		Host.scenes ["MakePowder"] = () => {
			Camera ();
			// Registers the step-done prefab under Prefabs/StepDoneAnimation, so Resources.Load
			// finds it in this scene.
			StepDoneAnimation ();
			var powder = Make ("MakePowder").AddComponent<MakePowderController> ();
			var root = powder.transform;
			// The bowl must be set before the ingredients, because each ingredient's DragToPour
			// takes powder.bowl as its target when it is created; set later, those targets would
			// stay null.
			powder.bowl = Sprite ("bowl", root, 0, -1.2f).transform;
			// The first three ingredients are active and start their drop-in paths at once. The
			// last three take the same spots but stay inactive, so their paths play only once
			// something activates them.
			powder.milk = Ingredient (powder, "milk", -2.2f, 1.2f, true);
			powder.salt = Ingredient (powder, "salt", 0, 1.5f, true);
			powder.sugar = Ingredient (powder, "sugar", 2.2f, 1.2f, true);
			powder.flour = Ingredient (powder, "flour", -2.2f, 1.2f, false);
			powder.crumbs = Ingredient (powder, "crumbs", 0, 1.5f, false);
			powder.chili = Ingredient (powder, "chili", 2.2f, 1.2f, false);
			// All three active paths last one second from the same frame, so sugar's arrival marks
			// the whole first row's. Chili's does the same for the second row.
			powder.sugar.GetComponent<DOTweenPath> ().onComplete.AddListener (powder.ThingMoveInDone);
			powder.chili.GetComponent<DOTweenPath> ().onComplete.AddListener (powder.Next3EnableDrag);
			Sprite ("pourBefore", powder.milk);
			// The pour and pourSprite objects hang under the milk, inactive, each with a
			// three-frame animation.
			Animation (Sprite ("pour", powder.milk, 0, 0, false));
			var pourSprite = Sprite ("pourSprite", powder.milk, 0, 0, false);
			pourSprite.transform.localScale = Vector3.zero;
			Animation (pourSprite);
			var spoon = Sprite ("spoon", root, 4, -1);
			// Overrides the position to set z -1: the ray cast picks the collider nearest the
			// camera along +z, so where they overlap the spoon wins over the ingredients at z 0.
			spoon.transform.localPosition = new Vector3 (4, -1, -1);
			spoon.AddComponent<BoxCollider> ();
			// The stirring position keeps the same z -1, so the spoon stays in front.
			spoon.AddComponent<Spoon> ().inPosition = new Vector3 (0, -1.2f, -1);
			powder.spoon = spoon.transform;
			var mix = Sprite ("powderMix", root, 0, -1.2f);
			// Five blank frames, powderMix0 to powderMix4, for the mix to step through by percent.
			mix.AddComponent<ChangeSpriteFrameByPercent> ().sprites = Frames ("powderMix", 5);
			powder.powderMix = mix.transform;
			powder.hideWhenMix = new [] { powder.milk, powder.salt, powder.sugar, powder.flour, powder.crumbs, powder.chili };
		};
		Host.scenes ["Eat"] = () => {
			Camera ();
			StepDoneAnimation ();
			var layer = Make ("EatLayer").AddComponent<EatLayerController> ();
			var root = layer.transform;
			layer.sideDishTransform = Dish ("sideDish", root, -2.2f, -1.3f);
			layer.sauceTransform = Dish ("sauce", root, 2.2f, -1.3f);
			layer.drinkTransform = Dish ("drink", root, 2.3f, 1);
			layer.drinkTransform.gameObject.AddComponent<BoxCollider> ();
			layer.drinkTransform.gameObject.AddComponent<TouchDrink> ();
			layer.plateTransform = Dish ("plate", root, 0, 0);
			// The plate gets a SpriteRenderer of its own, besides the one on its content child
			// that the eat controller receives below.
			layer.plateTransform.gameObject.AddComponent<SpriteRenderer> ();
			var eat = Make ("eat", root).AddComponent<EatController> ();
			// Blank textures start white and opaque, and one empty shader serves all three shader
			// fields.
			eat.penTex = new Texture2D (60, 60);
			eat.scribbleShader = eat.paintShader = eat.paintShader2 = new Shader ();
			eat.eatTransformWithSprite = new [] { layer.plateTransform.Find ("content") };
			var particle = Make ("particle", root);
			eat.par = particle.AddComponent<ParticleSystem> ();
			// Left disabled: ParticleRemoveFinish destroys its object on any frame when the system
			// is not playing, and this system plays only once something calls Play.
			particle.AddComponent<ParticleRemoveFinish> ().enabled = false;
			var path = layer.plateTransform.GetComponent<DOTweenPath> ();
			// Listeners run in the order they were added, so the eat content is set up before
			// eating is enabled when the plate arrives.
			path.onComplete.AddListener (eat.InitOrResetEatContent);
			path.onComplete.AddListener (eat.EnableEat);
			var canvas = Make ("Canvas");
			layer.canvas = canvas.AddComponent<Canvas> ();
			// Passing RectTransform as the type makes the object's transform a RectTransform,
			// which this cast needs.
			layer.eatAgain = (RectTransform)Make ("eatAgain", canvas.transform, 0, 1.8f, true, typeof (RectTransform)).transform;
			layer.eatAgain.localScale = Vector3.zero;
			layer.eatAgain.gameObject.AddComponent<Image> ();
		};
		Host.scenes ["EatSprite"] = () => {
			Camera ();
			var sprite = Make ("sprite");
			sprite.AddComponent<MeshRenderer> ();
			// A 2 by 2 box in the sprite's plane, instead of the default 1 by 1 by 1.
			sprite.AddComponent<BoxCollider> ().size = new Vector3 (2, 2, 0);
			var eat = sprite.AddComponent<EatSprite> ();
			eat.eatTexure = new Texture2D (200, 200);
			eat.penShapeTex = new Texture2D (20, 20);
		};
		Host.scenes ["Shop"] = () => {
			Camera ();
			var shop = Make ("Shop").AddComponent<ShopController> ();
			shop.title = Button ("title", shop, 0, 100);
			shop.allFoods = Button ("allFoods", shop, -170, 0);
			shop.allDecorations = Button ("allDecorations", shop, -400, 0);
			shop.noAds = Button ("noAds", shop, 0, -200);
			shop.unlockAll = Button ("unlockAll", shop, 0, -200);
			shop.shopDestoryCall = () => Debug.Log ("shop closed");
		};
	}

	/// <summary>
	/// The optional type goes to the GameObject constructor, which makes its first entry the
	/// transform's type; with none, the transform is a plain Transform. The object is activated or
	/// deactivated last, after it has been placed.
	/// </summary>
	static GameObject Make (string name, Transform parent = null, float x = 0, float y = 0, bool active = true, params System.Type[] transform)
	{
		var go = new GameObject (name, transform);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3 (x, y);
		go.SetActive (active);
		return go;
	}

	static GameObject Sprite (string name, Transform parent, float x = 0, float y = 0, bool active = true)
	{
		var go = Make (name, parent, x, y, active);
		// Gives the sprite a blank texture named after the object plus 0, for example bowl0.
		go.AddComponent<SpriteRenderer> ().sprite = Frames (name, 1) [0];
		return go;
	}

	static Sprite[] Frames (string name, int count)
	{
		// Makes count blank 100x100 textures named name0 to name(count-1), each wrapped in a
		// whole-texture sprite centred on its middle; each sprite takes its texture's name.
		return Enumerable.Range (0, count).Select (i => UnityEngine.Sprite.Create (new Texture2D (100, 100) { name = name + i }, new Rect (0, 0, 100, 100), new Vector2 (.5f, .5f))).ToArray ();
	}

	static void Camera ()
	{
		var camera = Make ("Main Camera");
		camera.transform.localPosition = new Vector3 (0, 0, -10);
		// The size is half the screen height over 100, so one world unit is 100 screen pixels,
		// with world (0, 0) at the centre. On the 640x480 screen, sugar's resting point (2.2, 1.2)
		// is at screen (540, 360).
		camera.AddComponent<UnityEngine.Camera> ().orthographicSize = Screen.height / 200f;
	}

	static void Animation (GameObject go)
	{
		// Three blank frames named after the object, for example pour0 to pour2.
		go.AddComponent<FrameAnimation> ().frames = Frames (go.name, 3);
	}

	static void StepDoneAnimation ()
	{
		var prefab = new GameObject ("StepDoneAnimation");
		// Registered before any component is added: marking it as an asset makes it inactive, so
		// the FrameAnimation added next never awakes on the prefab itself.
		Host.Asset ("Prefabs/StepDoneAnimation", prefab);
		prefab.AddComponent<SpriteRenderer> ();
		Animation (prefab);
	}

	static HomeSceneAnimation.ActionParams Food (HomeSceneAnimation home, string name, float x, params Vector3[] path)
	{
		var food = Sprite (name, home.transform, x, -3, false);
		food.transform.localScale = Vector3.zero;
		return new HomeSceneAnimation.ActionParams { t = food.transform, pts = path };
	}

	static Transform Ingredient (MakePowderController powder, string name, float x, float y, bool active)
	{
		// Ingredients start at y 4, and their one-waypoint path drops them straight to (x, y) in
		// world space; the collider lets taps and drags find them.
		var go = Sprite (name, powder.transform, x, 4, active);
		go.AddComponent<BoxCollider> ();
		go.AddComponent<DOTweenPath> ().waypoints = new [] { new Vector3 (x, y) };
		go.AddComponent<DragToPour> ().target = powder.bowl;
		return go.transform;
	}

	static Transform Dish (string name, Transform root, float x, float y)
	{
		// Dishes also drop from y 4, but they start inactive, so their paths wait until they are
		// activated.
		var go = Make (name, root, x, 4, false);
		go.AddComponent<DOTweenPath> ().waypoints = new [] { new Vector3 (x, y) };
		// An empty content child with its own SpriteRenderer, which Find("content") later looks up
		// by name.
		Make ("content", go.transform).AddComponent<SpriteRenderer> ();
		return go.transform;
	}

	static RectTransform Button (string name, ShopController shop, float x, float y)
	{
		var go = Make (name, shop.transform, x, y, true, typeof (RectTransform));
		go.AddComponent<Image> ();
		return (RectTransform)go.transform;
	}
}
