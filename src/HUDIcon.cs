/*
 * Draws one textured quad for a HUD camera layer. The quad is placed from a screen rectangle,
 * which is either a cell of a named Master2D element or an explicit rect, and can be cropped,
 * mirrored, rotated, scaled and stepped through a grid of sprite frames. Setters for rect, scale,
 * angle, depth, texture and the cutoff only mark the icon dirty. HUDIconLayer later calls
 * UpdatePosition, which turns the rectangle into world points through the layer's camera, rebuilds
 * vertices and UVs, and clears the flag. Alpha and mainColor instead write vertex colors at once.
 * Materials are cached statically, and the static WriteDigits helpers spread a number across a row
 * of icons by choosing frames.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
public class HUDIcon : MonoBehaviour {
	[Serializable]
	public class RectangleCutoff {
		[HideInInspector]
		public HUDIcon icon;

		public float _left = 0.0f, _bottom = 0.0f, _right = 1.0f, _top = 1.0f;

		/// <summary>
		/// The arguments come in the order left, right, top, bottom, which differs from the field
		/// order. The default instance passes (0,1,1,0), which is the full rectangle.
		/// </summary>
		public RectangleCutoff(float l, float r, float t, float b) {
			_left = l;
			_right = r;
			_top = t;
			_bottom = b;
		}

		public float left {
			get { return _left; }
			set {
				if(_left != value) {
					_left = value;
					dirty = true;
				}
			}
		}

		public float right {
			get { return _right; }
			set {
				if(_right != value) {
					_right = value;
					dirty = true;
				}
			}
		}

		public float top {
			get { return _top; }
			set {
				if(_top != value) {
					_top = value;
					dirty = true;
				}
			}
		}

		public float bottom {
			get { return _bottom; }
			set {
				if(_bottom != value) {
					_bottom = value;
					dirty = true;
				}
			}
		}

		[HideInInspector]
		public bool dirty {
			set {
				if(value)
					icon.dirty = true;
			}
		}

		public bool isAbnormal {
			// True when any edge differs from its full-rectangle default.
			get { return left != 0 || right != 1 || bottom != 0 || top != 1; }
		}
	}

	public enum ContentStretch {
		stretch,
		fitWidthLeftAligned,
		fitWidthCenterAligned,
		fitWidthRightAligned,
	}		

	public Material overrideMaterial;
	/// <summary>
	/// column and row pick a cell of the named element, and are used only while useElement2D is
	/// true.
	/// </summary>
	public int column, row;
	public int startFrame;
	public int layerID;
	public Mirror mirror;
	public ContentStretch stretching;
	public Sorting sorting;
	public BlendType blending;
	public Rect _rect;
	public Texture2D _texture;
	public float _angle;
	public float _depth;
	Renderer _ren;
	Mesh mesh;
	TextureMapper mapper;
	[HideInInspector]
	public bool dirty;
	[HideInInspector]
	public HUDIconLayer layer;
	public bool useElement2D = true;
	public string element2DName = string.Empty;
	/// <summary>
	/// These give the frame grid handed to TextureMapper in Awake, and NextFrame wraps at their
	/// product.
	/// </summary>
	public int horizontalCount = 1;
	public int verticalCount = 1;
	public float startAlpha = 1.0f;
	public RectangleCutoff cutoffSettings = new RectangleCutoff(0,1,1,0);
	public enum Align {
		left, 
		right,
	}

	public enum Mirror {
		none,
		mirrorX,
		mirrorY,
		mirrorXY,
	}

	public enum Sorting {
		overlay,
		background,
	}
	
	public enum BlendType
	{
		normal,
		add,
		multiply,
	}
	/// <summary>
	/// The outer key is the generated shader source and the inner key is the texture. Every blend,
	/// sorting and texture combination therefore shares one material across all icons.
	/// </summary>
	static Dictionary<string, Dictionary<Texture2D,Material>> matSet = new Dictionary<string, Dictionary<Texture2D, Material>>();

	static Mesh _quad = null;
	
	
	float _scale = 1f;
	public Rect rect {
		get { return _rect; }
		set {
			if(_rect != value) {
				// Assigning an explicit rect turns off the element lookup for good, until
				// something sets useElement2D again.
				useElement2D = false;
				_rect = value;
				dirty = true;
			}
		}
	}


	public float scale
	{
		get{return _scale;}
		set{
			if(_scale != value) {
				_scale = value;
				dirty = true;
			}
		}
	}

	float _alpha = -1; // first invocation sets it to 0
	public float alpha {
		get { return _alpha; }
		set {
			// Because the field starts at -1, Awake's assignment of startAlpha always counts as a
			// change for any value in 0..1, so vertex colors get written.
			if(_alpha != value) {
				_alpha = value;
				// Visibility is checked again here, because a zero alpha hides the renderer.
				ren.enabled = visible;
			
				Color [] colors = mesh.colors;
			
				// Keeps the rgb of mainColor and replaces its alpha with this value. It writes to
				// the per-icon mesh, so it needs Awake to have run.
				for(int i=0; i<colors.Length;++i) {
										colors [i] = new Color(mainColor.r, mainColor.g, mainColor.b, _alpha);
				}
			
				mesh.colors = colors;
			}
		}
	}

	public Texture2D texture {
		get { return _texture; }
		set {
			if(_texture != value) {
				_texture = value;
				ren.enabled = visible;

				if(_texture)
				{
					// The material comes from the current blending and sorting. Changing those
					// fields later has no effect until the texture changes, and this assignment
					// replaces an overrideMaterial set in Awake.
					ren.sharedMaterial = GetMaterial(blending,sorting,_texture);
				}
				dirty = true;
			}
		}
	}

	public float angle {
		get { return _angle; }
		set {
			if(_angle != value) {
				_angle = value;
				dirty = true;
			}
		}
	}

	public float depth {
		get { return _depth; }
		set {
			// The value is clamped before the comparison. For example, setting 1.5 while depth is
			// already 1 does not mark the icon dirty.
			if(_depth != Mathf.Clamp01(value)) {
				_depth = Mathf.Clamp01(value);
				dirty = true;
			}
		}
	}

	/// <summary>
	/// Adds a MeshRenderer the first time it is read.
	/// </summary>
	Renderer ren {// auto initializes
		get {
			if(_ren == null) {
				_ren = gameObject.AddComponent<MeshRenderer>();
			}
			return _ren;
		}
	}

	/// <summary>
	/// Builds fixed-function shader source. Normal uses alpha blending, add uses One One with the
	/// color multiplied by texture alpha, and multiply uses DstColor Zero. Overlay queues at
	/// Transparent+100 and background at Geometry. The returned text is also the cache key in
	/// GetMaterial.
	/// </summary>
	public static string GetShader(BlendType type, Sorting sorting) 
	{
		string blend = "\t\tBlend SrcAlpha OneMinusSrcAlpha";
		string combine = "\t\tSetTexture [_MainTex]{Combine texture * primary}";
		string subShaderProps = "\t\tTags { \"Queue\"=\"Transparent+100\" \"IgnoreProjector\"=\"True\"  }";
		switch (type)
		{
		case BlendType.normal:
			break;
		case BlendType.add:
			blend = "\t\tBlend One One";
			combine = "\t\tSetTexture [_MainTex]{Combine texture * texture alpha}";
			break;
		case BlendType.multiply:
			blend = "\t\tBlend DstColor Zero ";
			break;
		default:
			break;
		}
		switch (sorting) {
		case Sorting.overlay:
			subShaderProps = "\t\tTags { \"Queue\"=\"Transparent+100\" \"IgnoreProjector\"=\"True\"  }";
			break;
		case Sorting.background:
			subShaderProps = "\t\tTags { \"Queue\"=\"Geometry\" \"IgnoreProjector\"=\"True\"  }";
			break;
		default:
			break;
		}
		// The fragments are joined with no newlines, and the tab characters keep the tokens apart.
		return "Shader \"Hidden/HUDIcon\"{" +
				"\tProperties" +
				"\t{" +
				"\t\t_MainTex (\"Base (RGB)\", 2D) = \"white\" {}" +
				"\t}" +
				"\tSubshader" +
				"\t{" +
		subShaderProps+
		"\t\tZWrite Off" +
				"\t\tLighting Off" +
				"\t\tColorMask RGB" +
				"\t\tCull Back" +
		blend +
				"\t\tBindChannels" +
				"\t\t{" +
				"\t\t\tBind \"Color\", color" +
				"\t\t\tBind \"Vertex\", vertex" +
				"\t\t\tBind \"TexCoord\", texcoord" +
				"\t\t}" +
				"\t\tPass" +
				"\t\t{" +
				combine+
				"\t\t}" +
				"\t}" +
				"}";
	}

	public bool visible {
		get { return texture != null && alpha > 0; }
	}

	public Color _mainColor = Color.white;
	public Color mainColor
	{
		get {
			return _mainColor;
		}
		set {
			if(_mainColor != value) {
				_mainColor = value;
				ren.enabled = visible;
				Color [] colors = mesh.colors;
				
				for(int i=0; i<colors.Length;++i) {
					// The color is rebuilt with the current alpha, so the alpha channel of
					// mainColor never reaches the vertices.
					colors [i] = new Color(_mainColor.r, _mainColor.g, _mainColor.b, alpha);
				}
				
				mesh.colors = colors;
			}
		}
	}

	/// <summary>
	/// Creates the material for a shader and texture pair only on first request. DontDestroyOnLoad
	/// keeps it across scene loads, and nothing here removes cached entries.
	/// </summary>
	public static Material GetMaterial(BlendType type, Sorting sorting, Texture2D tex) 
	{
		string shader = GetShader(type, sorting);
		if (!matSet.ContainsKey(shader))
			matSet.Add(shader,new Dictionary<Texture2D, Material>());
		Dictionary<Texture2D, Material> set = matSet[shader];
		if (!set.ContainsKey(tex))
		{
			Material mat = new Material(shader);
			mat.mainTexture = tex;
			DontDestroyOnLoad(mat);
			set.Add(tex,mat);
		}

		return set[tex];
	}

	/// <summary>
	/// Shared template quad, 2 by 2 and centered on the origin. Its UVs are mirrored horizontally
	/// against its vertices: vertex 0 at x=-1 gets u=1.
	/// </summary>
	public static Mesh quadMesh {
		get {
			if(_quad == null) {
				_quad = new Mesh();
				_quad.vertices = new Vector3[] {
				new Vector3(-1, 1, 0),
				new Vector3(1, 1, 0),
				new Vector3(1, -1, 0),
				new Vector3(-1, -1, 0)
			};
				_quad.colors = new Color[] { Color.white, Color.white, Color.white, Color.white };
				_quad.uv = new Vector2[] {
				new Vector2(1, 1),
				new Vector2(0, 1), 
				new Vector2(0, 0),
				new Vector2(1, 0)
			};
				_quad.triangles = new int[] { 
				0, 2, 1,
				0, 3, 2
			};
				DontDestroyOnLoad(_quad);

			}
			return _quad;
		}
	}

	void Awake() {
		cutoffSettings.icon = this;
		MeshFilter mf = gameObject.AddComponent<MeshFilter>();
		mf.mesh = quadMesh;
		// Per-icon vertex, UV and color edits go through this mesh, which OnDestroy destroys.
		mesh = mf.mesh;
		
		// Priority order: the override material, then the cached material for the texture, and
		// otherwise the renderer stays hidden.
		if(overrideMaterial != null) {
			ren.sharedMaterial = overrideMaterial;
		}
		else if(texture != null) {
			ren.sharedMaterial = GetMaterial(blending, sorting, texture);
		}
		else {
			ren.enabled = false;
		}
		mapper = new TextureMapper(horizontalCount, verticalCount);
		gameObject.tag = "HUDIcon";
		// These lines must come after the mesh and mapper are set up, because the alpha setter
		// writes mesh colors and SetFrame uses mapper.
		alpha = startAlpha;
		// currentFrame starts at -1, so this call always writes UVs, even for frame 0.
		SetFrame(startFrame);
	}
	void Start() {
		// Once registered, this icon is reached by every layer's recalculation and per-camera
		// layer swapping.
		HUDIconLayer.Register(this);
	}

	void OnDestroy()
	{
		HUDIconLayer.Unregister(this);
		Destroy(mesh);
	}

	public struct FadeData {
		public float alpha, duration;

		public FadeData(float to, float dur) {
			alpha = to;
			duration = dur;
		}
	}

	public Coroutine FadeAlphaTo(float alpha, float duration) {
		// Stops any running fade by name, so only the newest fade drives alpha. That is why the
		// string form of StartCoroutine is used.
		StopCoroutine("FadeImpl");
		return StartCoroutine("FadeImpl", new FadeData(alpha, duration));
	}

	/// <summary>
	/// Interpolates from the alpha at the time of the call, once per frame while the Timer converts
	/// to true, using its progress. It then sets the exact target.
	/// </summary>
	IEnumerator FadeImpl(FadeData f) {
		Timer t = new Timer(f.duration);
		float from = alpha;
		while(t) {
			alpha = Mathf.Lerp(from, f.alpha, t.progress);
			yield return null;
		}
		alpha = f.alpha;
	}

	/// <summary>
	/// Builds a quad with half-width x and half-height y, rotates it about z by angle degrees, and
	/// refreshes the bounds.
	/// </summary>
	void RotateScaleMesh(float x, float y) {
		Vector3 [] verts = new Vector3[] {
			new Vector3(-x, y, 0),
			new Vector3(x, y, 0), 
			new Vector3(x, -y, 0),
			new Vector3(-x, -y, 0)
		};
		if(angle != 0) {
			Quaternion rot = Quaternion.Euler(0,0,angle);
			for(int i=0; i< verts.Length; ++i) {
				verts[i] = rot * verts[i];
			}
		}

		mesh.vertices = verts;
		mesh.RecalculateBounds();
	}

	public void UpdatePosition()
	{
		if (!texture)
			return;
		
		if(!dirty)
			return;

		Rect rect;
		if (useElement2D)
			rect = Master2D.Rectangle(element2DName,column,row);
		else
			rect = this.rect;

		// Fit modes keep the rect height and take the width from the texture aspect. Example: a
		// 200x50 rect and a 64x32 texture give nScale 50/32=1.5625 and width 100. Right-aligned
		// then adds 100 to x, and centered adds 50.
		if(stretching != ContentStretch.stretch)
		{
			float nScale = rect.height / texture.height;
			float newWidth = texture.width * nScale;
			
			if (stretching == ContentStretch.fitWidthRightAligned)
				rect.x = rect.x + rect.width - newWidth;
			else if (stretching == ContentStretch.fitWidthCenterAligned)
				rect.x = rect.x + (rect.width - newWidth) * 0.5f;
			rect.width = newWidth;
		}
		
		Camera cam = layer.HUDCamera;
	
		// Screen y is flipped because rect.y is measured from the top. One corner sits at the left
		// fraction and at bottom*height below the rect top. The other sits at the right fraction
		// and a further top*height down. Distance is near+1.1-depth, so depth 1 lands at near+0.1
		// and depth 0 at near+1.1.
		Vector3 ur = cam.ScreenToWorldPoint(new Vector3(rect.x + rect.width*cutoffSettings.left, Screen.height-(rect.height*cutoffSettings.bottom+rect.y), cam.nearClipPlane + 1.1f - depth));
		Vector3 ll = cam.ScreenToWorldPoint(new Vector3(rect.x + rect.width*cutoffSettings.right, Screen.height-(rect.height*cutoffSettings.bottom+rect.y+rect.height*cutoffSettings.top), cam.nearClipPlane + 1.1f - depth));

		Vector3 diff = ll - ur;

		transform.position = (ur + ll) * 0.5f;
		// The icon faces opposite the HUD transform's forward axis.
		transform.forward = -layer.HUDTransform.forward;

		// Half-extents come from projecting the corner difference onto the camera's right and up
		// axes, times scale. Rotation is applied afterwards inside the mesh, so it does not change
		// the size.
		RotateScaleMesh(
						Vector3.Project(diff, layer.HUDTransform.right).magnitude * 0.5f*scale,
						Vector3.Project(diff, layer.HUDTransform.up).magnitude * 0.5f*scale
		);
		
		// UVs are rebuilt directly rather than through SetFrame, so cutoff changes take effect
		// even when the frame is unchanged.
		SetUV(cutoffSettings, currentFrame);
		dirty = false;
	}

	float MirrorX(float x) {
		return (mirror == Mirror.mirrorX || mirror == Mirror.mirrorXY) ? 1 - x : x;
	}

	float MirrorY(float y) {
		return (mirror == Mirror.mirrorY || mirror == Mirror.mirrorXY) ? 1 - y : y;
	}

	/// <summary>
	/// Each UV is the frame cell's offset plus a cutoff fraction of the cell size, then mirrored
	/// within 0..1. The vertex order follows quadMesh, where vertex 0 takes the right, top
	/// coordinate.
	/// </summary>
	public void SetUV(RectangleCutoff cutoffSettings, int frame) {
		Vector2 ofs = mapper.GetOffset(frame);
		
			mesh.uv = new Vector2[] {
				new Vector2(MirrorX(ofs.x + mapper.width * cutoffSettings.right), MirrorY(ofs.y + mapper.height * cutoffSettings.top)),
				new Vector2(MirrorX(ofs.x + mapper.width * cutoffSettings.left), MirrorY(ofs.y + mapper.height * cutoffSettings.top)), 
				new Vector2(MirrorX(ofs.x + mapper.width * cutoffSettings.left), MirrorY(ofs.y + mapper.height * cutoffSettings.bottom)),
				new Vector2(MirrorX(ofs.x + mapper.width * cutoffSettings.right), MirrorY(ofs.y + mapper.height * cutoffSettings.bottom))
			};
		
		currentFrame = frame;

	}

	int currentFrame = -1;

	public void SetFrame(int frame)
	{
		//if this frame is already displayed, skip the uv calculations
		if (frame == currentFrame)
			return;

		SetUV(cutoffSettings, frame);
	}

	public void NextFrame()
	{
		// Wraps around: in a 2x2 grid, frame 3 goes to 0.
		SetUV(cutoffSettings, (currentFrame+1) % (verticalCount*horizontalCount));
	}

	public static void WriteDigits(HUDIcon [] location, int number) {
		WriteDigits(location, number, true, Align.left);
	}

	public static void WriteDigits(List<HUDIcon> location, int number) {
		WriteDigits(location, number, true, Align.left);
	}
	
	/// <summary>
	/// Slot index counts back from the end as the digit position i grows. Right-aligned writes
	/// digit i into slot Length-1-i, using frame 15 where HasDigit is false and hiding is on.
	/// Left-aligned shifts everything down by the number of positions without a digit. Example: 4
	/// slots, with digits at i=0 and i=1 only, gives leadingZeroes=2. Slot 1 gets digit 0 and slot
	/// 0 gets digit 1, then slots 3 and 2 get frame 15 whatever hideExcessDigits says.
	/// </summary>
	public static void WriteDigits(HUDIcon [] location, int number, bool hideExcessDigits, Align align) {

		if(align == Align.right) {
			for(int i=0; i<location.Length; ++i) {
				int ri = (location.Length-1)-i;
				int frame = Utils.HasDigit(number, i) || !hideExcessDigits ? Utils.GetDigit(number, i) : 15;
				location[ri].SetFrame(frame);
			}
		}
		else {
			int leadingZeroes = 0;
			// leadingZeroes is the number of leading zeroes
			for(int i=0; i<location.Length; ++i) {
				if(!Utils.HasDigit(number, i)) ++leadingZeroes;
			}

			for(int i=0; i<location.Length; ++i) {
				int ri = (location.Length-1)-i - leadingZeroes;
				if(ri < 0) break;
				int frame = Utils.HasDigit(number, i) || !hideExcessDigits ? Utils.GetDigit(number, i) : 15;
				location[ri].SetFrame(frame);				
			}

			for (int i = 0; i < leadingZeroes; i++)
			{
				int ri = (location.Length - 1) - i;
				location[ri].SetFrame(15);
			}
		}
	}

	/// <summary>
	/// Same steps as the array version, over a List.
	/// </summary>
	public static void WriteDigits(List<HUDIcon> location, int number, bool hideExcessDigits, HUDIcon.Align align) {
		
		if(align == HUDIcon.Align.right) {
			for(int i=0; i<location.Count; ++i) {
				int ri = (location.Count-1)-i;
				int frame = Utils.HasDigit(number, i) || !hideExcessDigits ? Utils.GetDigit(number, i) : 15;
				location[ri].SetFrame(frame);
			}
		}
		else {
			int leadingZeroes = 0;
			// leadingZeroes is the number of leading zeroes
			for(int i=0; i<location.Count; ++i) {
				if(!Utils.HasDigit(number, i)) ++leadingZeroes;
			}
			
			for(int i=0; i<location.Count; ++i) {
				int ri = (location.Count-1)-i - leadingZeroes;
				if(ri < 0) break;
				int frame = Utils.HasDigit(number, i) || !hideExcessDigits ? Utils.GetDigit(number, i) : 15;
				location[ri].SetFrame(frame);				
			}

			for (int i = 0; i < leadingZeroes; i++)
			{
				int ri = (location.Count - 1) - i;
				location[ri].SetFrame(15);
			}
		}
	}
}
