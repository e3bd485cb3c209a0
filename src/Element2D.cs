/*
 * Holds the screen rect, content, anchor, rotation and table lines of one GUI element, and in the
 * editor lets it be selected, moved, resized, anchored and rotated with the mouse. OnGUI works
 * only outside play mode: it handles input, then draws content, border, icons and table lines.
 * Every rect change goes through the rect setter, which rounds it and passes the old and new rect
 * to child elements so they convert relative to their parent. screenWidth and screenHeight record
 * the resolution the rect was laid out for, and OnResolutionChanged converts from it to the
 * current screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class RotationSettings
{
	[SerializeField]
	public float angle;
	public PivotType type = PivotType.fixedAlign;
	public Vector2 pivot = new Vector2(0.5f, 0.5f);
}




[ExecuteInEditMode]
public class Element2D : MonoBehaviour 
{
	[SerializeField]
	public string _identifier = "enter GUI element name here";

	[SerializeField]
	public Rect _rect = new Rect(100, 100, 100, 100);

	[SerializeField]
	public StyleType style;

	[SerializeField]
	public GUIContent content = new GUIContent();

	[SerializeField]
	public Aspect aspectSettings = new Aspect();

	[SerializeField]
	public RotationSettings rotation = new RotationSettings();

	[SerializeField]
	public TableSettings tableSettings = new TableSettings();

	/// <summary>
	/// Only for use in the editor.
	/// </summary>
	public int screenWidth = -1, screenHeight = -1;

	public int depth = 0;
	public bool lockPosition = false;
	public bool hide = false;
	public bool persistent = false;

	/// <summary>
	/// Note: only used when playing, not when in editor.
	/// </summary>
	public float dpiScale = 1.4f;

	/// <summary>
	/// Press point, both relative to the rect corner and absolute, plus the rect at the press;
	/// every drag step is measured from these, not from the last frame.
	/// </summary>
	private Vector2 selectionPointRelative;
	private Vector2 selectionPointAbsolute;
	private Rect selectionRect;

	/// <summary>
	/// Rotation drag baseline: unit direction from the pivot at the press, its perpendicular, and
	/// the angle at that moment.
	/// </summary>
	private Vector2 baseVector;
	private Vector2 baseSide;
	private float baseAngle;

	private bool anchorMode = false;
	private bool rotationMode = false;


	public string identifier
	{
		get
		{
			return _identifier;
		}
		set
		{
			if (value != _identifier)
			{
				_identifier = value;
				if (_identifier == "enter GUI element name here")
				{
					name = "Element2D (REQUIRES IDENTIFIER)";
				}
				else
				{
					name = "Element2D (" + identifier + ")";
				}
			}
		}
	}

	public Rect rect
	{
		get
		{
			return _rect;
		}
		set
		{
			// Rounds to whole pixels and keeps width and height at least 1, so (10.4, 3.6, 0.2,
			// 50) becomes (10, 4, 1, 50). Children are updated only when the rounded rect differs.
			Rect newRect = new Rect(
				Mathf.RoundToInt(value.x),
				Mathf.RoundToInt(value.y),
				Mathf.RoundToInt(Mathf.Max(value.width, 1)),
				Mathf.RoundToInt(Mathf.Max(value.height, 1)));
			if (newRect != _rect)
			{
				Rect oldRect = _rect;
				_rect = newRect;
				UpdateChildren(oldRect, _rect);
				RefreshGraphic();
			}
		}
	}

	
	private float _ct = -100.0f;
	public float clickTime
	{
		get
		{
			return _ct;
		}
	}

	private bool _wc = false;
	public bool wasClicked
	{
		get
		{
			return _wc;
		}
	}

	public bool selected
	{
		get
		{
			return Master2D.selection == this;
		}
	}

	void Awake()
	{
		if (screenWidth < 0)
			screenWidth = Screen.width;
		if (screenHeight < 0)
			screenHeight = Screen.height;
		// In play mode the component switches itself off; the dpi factor is set only for those two
		// screen sizes.
		if (Application.isPlaying)
		{
			enabled = false;
			if ((Screen.width == 960 && Screen.height == 640) || (Screen.width == 640 && Screen.height == 960))
			{
				aspectSettings.aspect.dpiFactor = dpiScale;
			}
		}
	}


	public void CheckPersistence()
	{
		if (persistent)
		{
			// Keeping the root alive keeps every element under it, so all of them are flagged
			// persistent to match.
			DontDestroyOnLoad(transform.root.gameObject);
			foreach (Element2D childControl in transform.root.GetComponentsInChildren(typeof(Element2D)))
			{
				if (!childControl.persistent)
				{
					Debug.LogWarning(childControl.name + " is not persistent. Since at least one of the elements in its group is, it will automatically be marked as persistent!");
					childControl.persistent = true;
				}
			}
		}
	}


	void RefreshGraphic()
	{
		transform.position += Vector3.zero;
	}

	void CheckSelection() {
		if (rect.Contains(Event.current.mousePosition))
		{
			_wc = true;
			_ct = Time.realtimeSinceStartup;
			selectionPointAbsolute = Event.current.mousePosition;
			selectionPointRelative = selectionPointAbsolute - new Vector2(rect.x, rect.y);
			selectionRect = rect;
		}
		else
		{
			_wc = false;
		}
		Master2D.UpdateSelection();
	}
	
	void PerformEditorInteract() {
		Vector3 moved = Event.current.mousePosition;
		// Grabbed edges are decided from the press point against the manipulator style's border
		// sizes; each axis picks at most one edge, so a corner grabs two.
		bool xMin = selectionPointRelative.x <= Master2D.manipulatorStyle.border.left;
		bool xMax = selectionPointRelative.x >= selectionRect.width - Master2D.manipulatorStyle.border.right;
		bool yMin = selectionPointRelative.y <= Master2D.manipulatorStyle.border.bottom;
		bool yMax = selectionPointRelative.y >= selectionRect.height - Master2D.manipulatorStyle.border.top;
		Rect newRect = rect;
		// A grabbed edge follows the mouse offset from the press but cannot pass the opposite edge
		// minus both borders. With borders 8, a rect at x 100 width 100, a press at relative x 5
		// and a 20 px move right gives xMin = min(184, 120) = 120.
		if (xMin)
		{
			newRect.xMin = Mathf.Min(rect.xMax - Master2D.manipulatorStyle.border.left - Master2D.manipulatorStyle.border.right, selectionRect.xMin + moved.x - selectionPointAbsolute.x);
		}
		else if (xMax)
		{
			newRect.xMax = Mathf.Max (rect.xMin + Master2D.manipulatorStyle.border.left + Master2D.manipulatorStyle.border.right, selectionRect.xMax + moved.x - selectionPointAbsolute.x);
		}
		if (yMin)
		{
			newRect.yMin = Mathf.Min(rect.yMax - Master2D.manipulatorStyle.border.top - Master2D.manipulatorStyle.border.bottom, selectionRect.yMin + moved.y - selectionPointAbsolute.y);
		}
		else if (yMax)
		{
			newRect.yMax = Mathf.Max (rect.yMin + Master2D.manipulatorStyle.border.top + Master2D.manipulatorStyle.border.bottom, selectionRect.yMax + moved.y - selectionPointAbsolute.y);
		}
		// A press away from the borders moves the whole rect, keeping the grab point under the
		// mouse.
		if (!xMin && !xMax && !yMin && !yMax)
		{
			newRect.x = moved.x - selectionPointRelative.x;
			newRect.y = moved.y - selectionPointRelative.y;
		}
		rect = newRect;
	}

	public static Vector2 TransformToRect(Vector2 vec, Rect bbx)
	{
		// Maps a screen point into 0..1 coordinates of bbx: for bbx (100,100,200,100), (200,150)
		// gives (0.5,0.5); outside points give values outside 0..1.
		return new Vector2(((vec.x - bbx.x) / bbx.width), ((vec.y - bbx.y) / bbx.height));
	}

	private float Snap(float x)
	{
		// Snaps to 0, 0.5 or 1: 0.25 gives 0, 0.3 gives 0.5, 0.75 gives 1.
		if (x <= 0.25f)
			return 0;
		if (x < 0.75f)
			return 0.5f;
		return 1;
	}

	Vector2 GetAnchorValue(Vector2 click, PivotType type)
	{
		Vector2 v = new Vector2();
		// fixedAlign snaps each axis to an edge or the middle, freeAlign keeps the raw value, and
		// any other type yields (0,0).
		if (type == PivotType.fixedAlign)
		{
			v.x = Snap (Mathf.Clamp01(click.x));
			v.y = Snap (Mathf.Clamp01(click.y));
		}
		else if (type == PivotType.freeAlign)
		{
			v = click;
		}
		return v;
	}
	/// <summary>
	/// The anchor is the point on the parent where this GUI element is relative to. For example, it will be anchored to the center of the parent rectangle when the anchor point is (0.5, 0.5).
	/// </summary>
	void SetAnchor()
	{
		Vector2 val = TransformToRect(Event.current.mousePosition, rect);
		aspectSettings.anchor.anchorPoint = GetAnchorValue(val, aspectSettings.anchor.anchorType);
	}
	
	void SetRotation()
	{
		Vector2 val = TransformToRect(Event.current.mousePosition, rect);
		if (Event.current.type == EventType.MouseDown || Event.current.type == EventType.MouseDrag)
		{
			if (Event.current.button == 1)
			{
				rotation.pivot = GetAnchorValue(val, rotation.type);
			}
			else
			{
				Vector2 p = (val - rotation.pivot).normalized;
				// On press the base direction, its perpendicular and the current angle are stored.
				// On drag the unsigned angle (0 to 180) between press and current direction takes
				// its sign from which side of the base line the mouse is on, and is added to the
				// stored angle.
				if (Event.current.type == EventType.MouseDown)
				{
					baseVector = p;
					baseSide = Vector3.Cross(baseVector, Vector3.forward).normalized;
					baseAngle = rotation.angle;
				}
				else
				{
					float sgn = Vector2.Dot(baseSide, p) > 0 ? -1 : 1;
					rotation.angle = baseAngle + sgn * Vector3.Angle(p, baseVector);
				}
			}
		}
	}
	
	void DoInteraction()
	{
		// Alt makes this event a rotation event; a right press without alt starts anchor mode,
		// which only MouseUp ends. Anchor editing wins over rotation and both need the element
		// selected; otherwise presses select and drags move or resize.
		rotationMode = Event.current.alt;
		if (!rotationMode)
		{
			if (Event.current.type == EventType.MouseDown && Event.current.button == 1)
			{
				anchorMode = true;
			}
		}
		if (selected && anchorMode && aspectSettings.anchor.anchorType != PivotType.none)
		{
			SetAnchor();
		}
		else if (selected && rotationMode)
		{
			SetRotation();
		}
		else
		{
			if (Event.current.type == EventType.MouseDown)
			{
				CheckSelection();
			}
			if (selected && Event.current.type == EventType.MouseDrag)
			{
				PerformEditorInteract();
			}
		}
		if (Event.current.type == EventType.MouseUp)
		{
			anchorMode = false;
		}
	}
	
	float currentScale = 1.0f;
	
	void SetHoverState(bool state, float scale, float time)
	{
		contained = state;
		// Stopping every coroutine first leaves only one ScaleTo running, so a hover change
		// mid-animation restarts from the current scale.
		StopAllCoroutines();
		StartCoroutine(ScaleTo(state ? scale : 1.0f, time));
	}
	
	IEnumerator ScaleTo(float to, float time)
	{
		var timer = new Timer(time, true);
		var from = currentScale;
		while (timer)
		{
			currentScale = Mathf.Lerp(from, to, timer.progress);
			yield return null;
		}
		currentScale = to;
	}
	
	bool contained = false;
	
	void CheckScaleMatrix(float scale, float time)
	{
		// && binds before ||, so highlight forces the hover state even with the mouse outside or
		// disabled. Only a change of state restarts the animation.
		bool isContained = rect.Contains(Event.current.mousePosition) && !Master2D.disableMouse || Master2D.highlight;
		if (isContained != contained)
		{
			SetHoverState(isContained, scale, time);
		}
	}
	
	void SetScaleMatrix()
	{
		if (currentScale != 1.0f)
		{
			// Pivot in screen pixels is the rect corner plus the pivot fraction of its size: rect
			// (100,100,200,100) with pivot (0.5,0.5) gives (200,150).
			GUIUtility.ScaleAroundPivot(new Vector2(currentScale, currentScale), new Vector2(rect.x + rotation.pivot.x * rect.width, rect.y + rotation.pivot.y * rect.height));
		}
	}

	public void SetGUIMatrix()
	{
		if (rotation.angle != 0)
		{
			GUIUtility.RotateAroundPivot(rotation.angle, new Vector2 (rect.x + rotation.pivot.x * rect.width, rect.y + rotation.pivot.y * rect.height));
		}
	}

	public void SetGUIMatrix(float scale, float time)
	{
		// Rotation and scale for this call are applied first; the hover check only starts an
		// animation that shows in later calls.
		SetGUIMatrix();
		SetScaleMatrix();
		CheckScaleMatrix(scale, time);
	}

	public void SetDepth()
	{
		GUI.depth = depth;
	}
	void DrawContent()
	{
		SetDepth();
		SetGUIMatrix();
		switch (style)
		{
			case StyleType.texture:
				if (content.image != null)
				{
					GUI.DrawTexture(rect, content.image);
				}
				break;
			default:
				GUI.Label(rect, content, Master2D.StyleEditor(this));
				break;
		}
		// The matrix is reset only when a rotation was applied, and then to identity rather than
		// to its earlier value; Master2D.Image saves and restores it around this call.
		if (rotation.angle != 0)
		{
			GUI.matrix = Matrix4x4.identity;
		}
	}
	
	void DrawIcon(Texture image, Vector2 pos, Color col)
	{
		Rect icon = new Rect(rect.x + pos.x * rect.width - image.width / 2, rect.y + pos.y * rect.height - image.height / 2, image.width, image.height);
		GUI.color = col;
		GUI.DrawTexture(icon, image);
	}
	void DrawTable()
	{
		if (tableSettings.columns > 0 || tableSettings.rows > 0)
		{
			GUI.color = new Color(1, 1, 1, 0.3f);
			// Lines go at each 0..1 position in columnWidths and rowHeights, at alpha 0.3; both
			// use the width of lineStyle's background texture as thickness.
			tableSettings.UpdateArrays();
			
			for (int i = 0; i < tableSettings.columnWidths.Count; i++)
			{
				
				GUIStyle col = Master2D.lineStyle;
				float width = col.normal.background.width;
				Vector2 lowerCorner = Aspect.TransformFromRect(new Vector2(tableSettings.columnWidths[i], 1.0f), rect);
				Vector2 upperCorner = Aspect.TransformFromRect(new Vector2(tableSettings.columnWidths[i], 0.0f), rect);
				Rect columnLine = new Rect(upperCorner.x - width / 2, upperCorner.y, width, lowerCorner.y - upperCorner.y);
				GUI.Box(columnLine, string.Empty, col);
			}
			for (int i = 0; i < tableSettings.rowHeights.Count; i++)
			{
				
				GUIStyle row = Master2D.lineStyle;
				float height = row.normal.background.width;
				Vector2 lowerCorner = Aspect.TransformFromRect(new Vector2(0.0f, tableSettings.rowHeights[i]), rect);
				Vector2 upperCorner = Aspect.TransformFromRect(new Vector2(1.0f, tableSettings.rowHeights[i]), rect);
				Rect rowLine = new Rect(lowerCorner.x, lowerCorner.y - height / 2, upperCorner.x - lowerCorner.x, height);
				GUI.Box(rowLine, string.Empty, row);
			}
		}
	}
	void DrawBorder()
	{
		// Selected unlocked elements get the manipulator frame with pivot and anchor icons; locked
		// ones get the plain border, red when selected and faint white otherwise.
		if (selected && !lockPosition)
		{
			GUI.Box(rect, string.Empty, Master2D.manipulatorStyle);
			if (rotation.type != PivotType.none)
			{
				DrawIcon(Master2D.pivotIcon, rotation.pivot, Master2D.pivotColor);
			}
			if (aspectSettings.anchor.anchorType != PivotType.none)
			{
				DrawIcon(Master2D.anchorIcon, aspectSettings.anchor.anchorPoint, Master2D.anchorColor);
			}
		}
		else
		{
			if (lockPosition)
			{
				if (selected)
				{
					GUI.color = new Color(1, 0, 0, 0.4f);
				}
				else
				{
					GUI.color = new Color(1, 1, 1, 0.2f);
				}
			}
			GUI.Box(rect, string.Empty, Master2D.borderStyle);
		}
		DrawTable();
	}

	void DoRendering()
	{
		DrawContent();
		DrawBorder();
	}
	
	void ExecuteEditorMode()
	{
		if (Master2D.hide)
			return;
		if (hide)
			return;
		if (!lockPosition)
		{
			DoInteraction();
		}
		DoRendering();
		if (!lockPosition)
		{
			RefreshGraphic();
		}
	}

	public void OnResolutionChanged(int oldWidth, int oldHeight)
	{
		// The arguments are ignored: the old context is the stored screenWidth/screenHeight, the
		// new one the current screen size.
		OnResolution(new Rect(0, 0, screenWidth, screenHeight), new Rect(0, 0, Screen.width, Screen.height));
	}
	
	void OnResolution(Rect oldContext, Rect newContext)
	{
		// Setting rect passes the change to the children, each of which then stamps the current
		// screen size as its own.
		rect = aspectSettings.ConvertRectToNewContext(rect, oldContext, newContext);
		screenWidth = Screen.width;
		screenHeight = Screen.height;
	}

	void UpdateChildren(Rect oldContext, Rect newContext)
	{
		foreach (Transform child in transform)
		{
			Element2D c = child.GetComponent(typeof(Element2D)) as Element2D;
			if (c != null)
			{
				c.OnResolution(oldContext, newContext);
			}
		}
	}
	
	void OnGUI()
	{
		if (!Application.isPlaying)
		{
			ExecuteEditorMode();
		}
	}
}
