/*
 * Paints the sprites listed in eatTransformWithSprite into a screen-sized RenderTexture shown on a
 * quad, then erases a pen-shaped hole from it at each mouse release and decides when enough has
 * been eaten. After Start has created the texture and materials, InitOrResetEatContent clears and
 * redraws the food and takes a pixel count, and EnableEat lets Update react to taps. Each tap
 * schedules CheckComplete half a second later. That check reads the texture back, counts the
 * remaining visible samples, and sends EatDone upwards once they fall below 15% of the first
 * count.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using System.Collections;

public class EatController : MonoBehaviour
{
	// Public Members
	public Texture sourceTex;
	public Texture penTex;
	public Shader scribbleShader;
	public Shader paintShader;
	public Shader paintShader2;
	public Color canvasColor = new Color (1f, 1f, 1f, 1f);
	public Color penColor = new Color (1f, 0f, 0f, 1f);
	public int canvasWidth;
	public int canvasHeight;
	[Range (0.1f, 5f)]
	public float brushScale = 1f;
	/// <summary>
	/// When false, taps still erase, but no sound plays and no completion check is scheduled.
	/// </summary>
	public bool isCheckComplete = true;
	// Private Members
	private RenderTexture renderTex;
	private Material _eraserMat;
	private Material _eraserMatGray;
	private Material _drawMat;
	public ParticleSystem par;
	public Transform[] eatTransformWithSprite;

	/// <summary>
	/// Baseline sample count, taken by the first counting pass that finds it zero; nothing in this
	/// class sets it back to zero, so later resets keep that first baseline.
	/// </summary>
	private int _initNonAlpha;
	private int _currentNonAlpha;
	/// <summary>
	/// Stays false until EnableEat is called, so Update ignores taps before then.
	/// </summary>
	private bool _canEat;

	private void Start ()
	{
		// The canvas matches the screen size at Start; the quad size and every UV-to-pixel mapping
		// below use these two values.
		this.canvasWidth = Screen.width;
		this.canvasHeight = Screen.height;

		// create writable texture
		this.renderTex = new RenderTexture (this.canvasWidth, this.canvasHeight, 0, RenderTextureFormat.ARGB32);
		this.renderTex.useMipMap = false;

		// create shader and mat
		Material scratchMat = this.CreateMat (this.scribbleShader, canvasColor, BlendMode.SrcAlpha, BlendMode.OneMinusSrcAlpha, 1f, 0.02f);

		this.CreateQuad (scratchMat);
		// Both texture slots of the display material point at the same render texture that the
		// brushes draw into.
		scratchMat.SetTexture ("_SourceTex", this.renderTex);
		scratchMat.SetTexture ("_RenderTex", this.renderTex);

		// With Zero / OneMinusSrcAlpha as blend factors the result is destination × (1 − pen
		// alpha), so opaque pen pixels clear the canvas; the gray material uses DstAlpha, so its
		// gray only lands where food is still present.
		this._eraserMat = CreateMat (this.paintShader, penColor, BlendMode.Zero, BlendMode.OneMinusSrcAlpha, 1f, 0.01f);
		this._eraserMatGray = CreateMat (this.paintShader2, new Color (0.3f, 0.3f, 0.3f, 0.5f), BlendMode.DstAlpha, BlendMode.OneMinusSrcAlpha, 0.5f, 0.01f);
		this._drawMat = CreateMat (this.paintShader, penColor, BlendMode.SrcAlpha, BlendMode.OneMinusSrcAlpha, 1f, 0.01f);

		// clear renderTex
		ClearCanvas ();
	}

	public void InitOrResetEatContent ()
	{
		ClearCanvas ();
		// The canvas is cleared before drawing so a reset starts from an empty, transparent
		// texture.
		RenderEatConent ();
	}

	public void RenderEatConent ()
	{
		foreach (Transform tran in this.eatTransformWithSprite) {
			Sprite sprite = tran.GetComponent<SpriteRenderer> ().sprite;
			if (sprite) {
				this.RenderToRenderTexture (this.renderTex, sprite.texture, tran.position, this._drawMat);
				// The original sprite is hidden so only its copy on the erasable canvas stays
				// visible.
				tran.gameObject.SetActive (false);
			}
		}
		// The count runs after the food is drawn, so on the first call it becomes the baseline.
		StartCoroutine (CalCurrentNonAlphaCount ());
	}

	public void EnableEat ()
	{
		_canEat = true;
	}

	private void Update ()
	{
		if (!_canEat) {
			return;
		}
		// Taps are ignored while a UI element is selected, so button presses do not take bites.
		if (EventSystem.current.currentSelectedGameObject != null) {
			return;
		}
		if (Input.GetMouseButtonUp (0)) {
			// Cancelling the pending check before re-scheduling it means a run of quick taps
			// produces one check, 0.5 s after the last tap.
			CancelInvoke ("CheckComplete");
			this.Drawing (Input.mousePosition);
			ShowParticle (Camera.main.ScreenToWorldPoint (Input.mousePosition));
			if (isCheckComplete) {
				AudioManager.Instance.PlaySoundEffect ("Sound/eat", 1);
			}
			if (isCheckComplete) {
				Invoke ("CheckComplete", 0.5f);
			}
		}
	}

	public Material CreateMat (Shader shader, Color c, BlendMode src, BlendMode dst, float alpha = 1, float cutoff = 0)
	{
		Material mat = new Material (shader);
		mat.SetFloat ("_BlendSrc", (float)src);
		mat.SetFloat ("_BlendDst", (float)dst);
		mat.SetColor ("_Color", c);
		mat.SetFloat ("_Cutoff", cutoff);
		mat.SetFloat ("_Alpha", alpha);
		return mat;
	}

	private void CreateQuad (Material mat)
	{
		// create the mesh
		Mesh mesh = new Mesh ();
		// 0.005 is half of 1/100, so the quad spans canvasWidth/100 units; a 1000×800 canvas gives
		// corners at ±5 and ±4, which matches the 100-pixels-per-unit mapping in
		// SpriteHitPoint2UV.
		mesh.vertices = new Vector3[] {
			new Vector3 (this.canvasWidth * 0.005f, this.canvasHeight * 0.005f),
			new Vector3 (this.canvasWidth * 0.005f, -this.canvasHeight * 0.005f),
			new Vector3 (-this.canvasWidth * 0.005f, -this.canvasHeight * 0.005f),
			new Vector3 (-this.canvasWidth * 0.005f, this.canvasHeight * 0.005f)
		};
		mesh.uv = new Vector2[]{ new Vector2 (1f, 1f), new Vector2 (1f, 0f), new Vector2 (0f, 0f), new Vector2 (0f, 1f) };
		mesh.triangles = new int[]{ 0, 1, 2, 2, 3, 0 };
		mesh.RecalculateBounds ();

		MeshFilter mf = this.gameObject.GetComponent<MeshFilter> ();
		if (mf == null) {
			mf = this.gameObject.AddComponent<MeshFilter> ();
		}
		mf.mesh = mesh;

		MeshRenderer mr = this.gameObject.GetComponent<MeshRenderer> ();
		if (mr == null) {
			mr = this.gameObject.AddComponent<MeshRenderer> ();
		}
		mr.material = mat;
		mr.sortingLayerName = "EleMid";
	}

	public void RenderToRenderTexture (RenderTexture rndTex, Texture tex, Vector3 position, Material mat)
	{
		// 将传入的hitPoint转化为UV
		Vector3 uv = SpriteHitPoint2UV (position);
		// The pixel matrix below puts y = 0 at the top, so the UV y is flipped here.
		Vector3 newPos = new Vector3 (uv.x * rndTex.width, rndTex.height * (1 - uv.y), 0);

		GL.PushMatrix ();
		// Sets up pixel coordinates with the origin at the top left; PushMatrix/PopMatrix restore
		// the previous GL matrices afterwards.
		GL.LoadPixelMatrix (0, rndTex.width, rndTex.height, 0);
		RenderTexture.active = rndTex;

		float w = tex.width;
		float h = tex.height;
		Rect rect = new Rect (newPos.x - w * 0.5f, newPos.y - h * 0.5f, w, h);

		Graphics.DrawTexture (rect, tex, mat);

		RenderTexture.active = null;
		GL.PopMatrix ();
	}

	public void Drawing (Vector3 screenPos, Camera camera = null)
	{
		if (camera == null) {
			camera = Camera.main;
		}

		// 将传入的hitPoint转化为UV
		Vector3 uv = SpriteHitPoint2UV (camera.ScreenToWorldPoint (screenPos));
		// Example on a 1000×800 canvas: uv (0.6, 0.25) gives pixel x = 600 and y = 800 − 200 =
		// 600, measured from the top.
		screenPos = new Vector3 (uv.x * this.canvasWidth, this.canvasHeight - uv.y * this.canvasHeight, 0);

		GL.PushMatrix ();
		GL.LoadPixelMatrix (0, this.canvasWidth, this.canvasHeight, 0);
		RenderTexture.active = this.renderTex;

		// The gray stamp at full brush size is drawn first, then the erasing stamp at 0.9 of that
		// size, which leaves a gray rim about 5% wide on each side.
		float w = this.penTex.width * this.brushScale;
		float h = this.penTex.height * this.brushScale;
		Rect rect = new Rect (screenPos.x - w * 0.5f, screenPos.y - h * 0.5f, w, h);
		Graphics.DrawTexture (rect, this.penTex, this._eraserMatGray);

		w = penTex.width * brushScale * 0.9f;
		h = penTex.height * brushScale * 0.9f;
		rect = new Rect (screenPos.x - w * 0.5f, screenPos.y - h * 0.5f, w, h);
		Graphics.DrawTexture (rect, this.penTex, this._eraserMat);

		RenderTexture.active = null;
		GL.PopMatrix ();
	}

	// 将世界坐标系的HitPoint转化为2D uv
	private Vector2 SpriteHitPoint2UV (Vector3 hitPoint)
	{
		// 将WorldPoint转化为相对于transform的map坐标
		Vector3 pixelUV = transform.InverseTransformPoint (hitPoint);
		Vector2 hitUV;

		// 转换到一百为1的坐标系中
		pixelUV = pixelUV * 100;
		// Example on a 1000×800 canvas: local point (1, −2) becomes (100, −200), then (600, 200)
		// after the half-canvas offset, and uv (0.6, 0.25) after the division.
		hitUV.x = pixelUV.x + this.canvasWidth * 0.5f;
		hitUV.y = pixelUV.y + this.canvasHeight * 0.5f;

		// 转换到0-1范围的uv中
		return new Vector2 (hitUV.x / this.canvasWidth, hitUV.y / this.canvasHeight);
	}

	//判断是否完成
	void CheckComplete ()
	{
		StartCoroutine (CheckDidDo ());
	}

	IEnumerator CheckDidDo ()
	{
		yield return StartCoroutine (CalCurrentNonAlphaCount ());
		Debug.Log ("_currentNonAlpha:" + _currentNonAlpha + "init:" + _initNonAlpha);
		// Example: with a baseline of 20000 samples, EatDone is sent once fewer than 3000 remain.
		if (_currentNonAlpha < _initNonAlpha * 0.15f) {
			SendMessageUpwards ("EatDone");
		}
	}

	IEnumerator CalCurrentNonAlphaCount ()
	{
		// Waiting for the end of the frame lets pending draws into the render texture finish
		// before ReadPixels reads it.
		yield return new WaitForEndOfFrame ();

		Texture2D tex = new Texture2D (renderTex.width, renderTex.height, TextureFormat.ARGB32, false);
		yield return new WaitForEndOfFrame ();
		RenderTexture.active = renderTex;
		// ReadPixels copies from the active RenderTexture, so it must be set just before this line
		// and cleared afterwards.
		tex.ReadPixels (new Rect (0, 0, tex.width, tex.height), 0, 0);
		RenderTexture.active = null;

		Texture2D fullTex = tex;
		// Downsampling to a tenth on each axis cuts the work to about 1/100; a 1080×1920 canvas is
		// counted as 108×192 = 20736 samples, using integer division.
		tex = ScaleTexture (tex, tex.width / 10, tex.height / 10);
		Destroy (fullTex);

		int count = 0;
		for (int i = 0; i < tex.width; i++) {
			for (int j = 0; j < tex.height; j++) {
				if (tex.GetPixel (i, j).a > 0.1) {
					count++;
				}
			}
		}
		Destroy (tex);

		// A zero baseline means no count has been taken yet, so this one becomes the reference.
		if (_initNonAlpha == 0) {
			_initNonAlpha = count;
		}
		_currentNonAlpha = count;
	}

	Texture2D ScaleTexture (Texture2D source, int targetWidth, int targetHeight)
	{
		Texture2D result = new Texture2D (targetWidth, targetHeight, source.format, false);
		for (int i = 0; i < result.height; ++i) {
			for (int j = 0; j < result.width; ++j) {
				// Samples the source with bilinear filtering at evenly spaced UVs from 0 up to
				// (n−1)/n.
				Color newColor = source.GetPixelBilinear ((float)j / result.width, (float)i / result.height);
				result.SetPixel (j, i, newColor);
			}
		}
		result.Apply ();
		return result;
	}

	public void ClearCanvas ()
	{
		// renderTex is null before Start runs, so a clear requested earlier does nothing.
		if (this.renderTex) {
			Graphics.SetRenderTarget (this.renderTex);
			Color cc = this.canvasColor;
			// Alpha 0 is below the 0.1 counting threshold, so cleared pixels are not counted as
			// food (0.1 would be stored as 26/255, above it).
			cc.a = 0f;
			GL.Clear (true, true, cc);
			RenderTexture.active = null;
		}
	}

	void ShowParticle (Vector3 worldPosition)
	{
		if (par == null) {
			return;
		}
		// A copy of the particle prefab is spawned for each tap, so par itself is never played.
		GameObject particle = Instantiate (this.par.gameObject);
		particle.name = "eatParticle";
		particle.GetComponent<ParticleSystem> ().Play ();
		particle.transform.position = worldPosition;
		particle.GetComponent<ParticleRemoveFinish> ().enabled = true;
	}


}
