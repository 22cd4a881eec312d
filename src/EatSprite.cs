/*
 * Shows eatTexure as an erasable copy drawn on the CPU. It copies the source pixels, with color
 * scaled by grayFactor, into an RGBA32 byte buffer and sets that buffer as the renderer's main
 * texture. On each mouse release it raycasts, maps the hit point to UV, and lowers the alpha under
 * penShapeTex. It counts the pixels with any alpha when the content is set up, and
 * getCompletePercent measures progress against that count. SetEatTex and SetEatSpritePath replace
 * the source and rebuild everything; the source has to be readable for GetPixel.
 */
using UnityEngine;
using System.IO;

public class EatSprite : MonoBehaviour
{

	public Texture2D penShapeTex;
	public string eatSpritePath;
	[Range (0.5f, 1.0f)]
	public float penShapeScale = 1;
	[Range (0.8f, 1.0f)]
	public float grayFactor = 1f;
	public Texture2D eatTexure;

	/// <summary>
	/// Holds the non-transparent pixel count taken by InitContent; the starting value of 1 only
	/// applies before any content is set.
	/// </summary>
	private int _initNonAlphaPixelCount = 1;

	private Texture2D _materialTex;
	private byte[] _pixels;
	private bool _penShapeScaled;
	// Use this for initialization
	void Start ()
	{
		InitContent ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetMouseButtonUp (0)) {
			RaycastHit hit;
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);

			// Physics.Raycast returns the first collider along the ray, which need not belong to
			// this object; the hit point is still converted into this transform's space.
			if (this._materialTex && Physics.Raycast (ray, out hit)) {
				// 将传入的hitPoint转化为UV
				// 将WorldPoint转化为相对于transform的map坐标
				Vector3 pixelUV = transform.InverseTransformPoint (hit.point);
				// 转换到一百为1的坐标系中
				pixelUV *= 100;
				// This is the same 100-pixels-per-unit mapping used elsewhere, sized here by the
				// texture: on a 400×300 texture, local (1, 0.5) gives pixels (300, 200) and UV
				// (0.75, 0.67).
				pixelUV.x += this._materialTex.width * 0.5f;
				pixelUV.y += this._materialTex.height * 0.5f;
				// 转换到0-1范围的uv中
				Vector2 hitUV = new Vector2 (pixelUV.x / this._materialTex.width, pixelUV.y / this._materialTex.height);

				this.Eat (hitUV.x, hitUV.y);
			}
		}


	}

	public void SetEatSpritePath (string path)
	{
		if (path == null || path.Length == 0) {
			Debug.Log ("setEatSpritePath failed");
			return;
		} 
		if (!File.Exists (path)) {
			Debug.Log ("EatSpritePath:" + path + " not exist!");
			return;
		}
		this.eatTexure = new Texture2D (1, 1);
		this.eatTexure.LoadImage (File.ReadAllBytes (path));
		InitContent ();
	}

	public void SetEatTex (Texture2D tex)
	{
		if (tex == null) {
			Debug.Log ("SetEatTex is null");
			return;
		}
		eatTexure = tex;
		InitContent ();
	}


	/// <summary>
	/// 吃点东西
	/// </summary>
	/// <param name="x">触摸点的x值; 范围0-1</param>
	/// <param name="y">触摸点的y值; 范围0-1</param>
	public void Eat (float x, float y)
	{
		if (penShapeTex == null) {
			Debug.Log ("eat shape is null");
			return;
		}
		// The pen rectangle is centered on the touched pixel; on a 400-wide texture with a 64-wide
		// pen, x = 0.5 gives columns 168 to 231.
		int beginX = Mathf.FloorToInt (x * _materialTex.width - (penShapeTex.width / 2));
		int beginY = Mathf.FloorToInt (y * _materialTex.height - (penShapeTex.height / 2));
		int endX = beginX + penShapeTex.width;
		int endY = beginY + penShapeTex.height;
		float minX = 0;
		float maxX = _materialTex.width - 1;
		float minY = -penShapeTex.height / 2;
		float maxY = _materialTex.height - 1;

		Color32[] penTexPixels = penShapeTex.GetPixels32 ();
		for (int i = beginX; i < endX; i++) {
			if (i < minX || i > maxX) {
				continue;
			}
			for (int j = beginY; j < endY; j++) {
				if (j < minY || j > maxY) {
					break;
				}
				int penX = i - beginX;
				int penY = j - beginY;
				if (i > _materialTex.width) {
					penX -= i - _materialTex.width;
				}
				if (j > _materialTex.height) {
					penY -= j - _materialTex.height;
				}
				int currentIndex = j * _materialTex.width + i;
				if (currentIndex <= -1 || currentIndex >= _materialTex.height * _materialTex.width) {
					continue;
				}
				int penTexIndex = penY * penShapeTex.width + penX;
				if (penTexIndex <= -1 || penTexIndex >= penTexPixels.Length) {
					continue;
				}

				//进行遮罩算法
				Color32 penPixel = penTexPixels [penTexIndex];
				if (penPixel.a > 0) {
					// The buffer holds 4 bytes per pixel in RGBA order, so the pixel index × 4 + 3
					// is that pixel's alpha byte.
					currentIndex *= 4;
					byte alpha = (byte)(255 - penPixel.a);
					// Alpha is only ever lowered, so bites never restore food: a pixel at alpha
					// 200 under pen alpha 100 drops to 155 and stays there on repeat bites, while
					// pen alpha 255 makes it fully transparent.
					if (alpha < _pixels [currentIndex + 3]) {
						_pixels [currentIndex + 3] = alpha;
					}
				}
			}
		}
		// The whole buffer is uploaded after each bite; Apply(false) sends it to the GPU without
		// building mipmaps.
		_materialTex.LoadRawTextureData (_pixels);
		_materialTex.Apply (false);
	}

	//获得完成度
	public float getCompletePercent ()
	{
		// Example: with a starting count of 10000 and 2500 pixels left, the result is 0.75.
		return 1 - (getCurrentNonAlphaCount () * 1.0f / _initNonAlphaPixelCount);
	}

	private void InitContent ()
	{
		if (eatTexure == null) {
			return;
		}
		Renderer currentRender = gameObject.GetComponent<Renderer> ();
		if (currentRender == null) {
			Debug.Log ("no render component");
			return;
		}
		if (_materialTex) {
			Destroy (_materialTex);
		}
		_materialTex = new Texture2D (eatTexure.width, eatTexure.height, TextureFormat.RGBA32, false);
		_materialTex.wrapMode = TextureWrapMode.Clamp;
		// Clearing the property block removes per-renderer overrides so the material's new main
		// texture is what gets drawn; Renderer.material gives this renderer its own material
		// instance.
		currentRender.SetPropertyBlock (null);
		currentRender.material.mainTexture = _materialTex;
		Debug.Log (",length2:" + _materialTex.GetRawTextureData ().Length);
		//创建byte[]
		_pixels = new byte[eatTexure.width * eatTexure.height * 4];
		ClearImage ();
		_initNonAlphaPixelCount = getCurrentNonAlphaCount ();
		// 缩放penTexture
		if (penShapeScale < 1 && !_penShapeScaled) {
			penShapeTex = ScaleTexture (penShapeTex, (int)(penShapeTex.width * penShapeScale), (int)(penShapeTex.height * penShapeScale));
			_penShapeScaled = true;
		}
	}

	public void ClearImage ()
	{
		int byteIndex = 0;//byte数组的下标
		for (int y = 0; y < this._materialTex.height; y++) {
			for (int x = 0; x < this._materialTex.width; x++) {
				Color32 sourcePixel = eatTexure.GetPixel (x, y);
				// The float product is truncated when cast to byte, so red 200 with grayFactor 0.9
				// becomes 180; alpha is copied unchanged, which undoes all earlier bites.
				_pixels [byteIndex] = (byte)(sourcePixel.r * this.grayFactor);
				_pixels [byteIndex + 1] = (byte)(sourcePixel.g * this.grayFactor);
				_pixels [byteIndex + 2] = (byte)(sourcePixel.b * this.grayFactor);
				_pixels [byteIndex + 3] = sourcePixel.a;
				byteIndex += 4;
			}
		}
		_materialTex.LoadRawTextureData (this._pixels);
		_materialTex.Apply (false);
	}

	int getCurrentNonAlphaCount ()
	{
		int count = 0;
		for (int x = 0; x < this._materialTex.width; x++) {
			for (int y = 0; y < this._materialTex.height; y++) {
				// Any alpha above zero counts, so even a faint leftover edge keeps a pixel in the
				// total.
				if (_materialTex.GetPixel (x, y).a > 0) {
					count++;
				}
			}
		}
		return count;
	}

	Texture2D ScaleTexture (Texture2D source, int targetWidth, int targetHeight)
	{
		Texture2D result = new Texture2D (targetWidth, targetHeight, source.format, false);
 
		for (int i = 0; i < result.height; ++i) {
			for (int j = 0; j < result.width; ++j) {
				Color newColor = source.GetPixelBilinear ((float)j / result.width, (float)i / result.height);
				result.SetPixel (j, i, newColor);
			}
		}
		result.Apply ();
		return result;
	}
}
