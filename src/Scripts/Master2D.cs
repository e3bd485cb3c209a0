/*
 * Static access to Element2D instances by identifier, plus text drawing helpers. Every lookup
 * first checks for a screen size change, refits elements from the resolution they were laid out
 * for, and notifies subscribed listeners. A cached dictionary is rebuilt from the scene whenever
 * an identifier is missing, destroyed or renamed. Table cell rects come from an element's rect and
 * its normalized column and row edges.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Orders by ascending depth, with nulls last.
/// </summary>
internal class ElementSorter : IComparer<Element2D>
{
	public int Compare(Element2D ae, Element2D be)
	{
		if (ae == null && be == null)
		{
			return 0;
		}
		else if (ae == null)
		{
			return 1;
		}
		else if (be == null)
		{
			return -1;
		}
		else
		{
			return ae.depth.CompareTo(be.depth);
		}
	}
}

public static class Master2D
{
	public static Element2D selection;
	public static GUIStyle manipulatorStyle = new GUIStyle(), lineStyle = new GUIStyle(), borderStyle = new GUIStyle();
	public static bool highlight, disableMouse, hide;
	public static Texture pivotIcon, anchorIcon;
	public static Color pivotColor = Color.yellow, anchorColor = Color.cyan;

	static GUIStyle plainStyle = new GUIStyle();
	static Dictionary<string, Element2D> elements = new Dictionary<string, Element2D>();
	static HashSet<string> warned = new HashSet<string>();
	static List<MonoBehaviour> listeners = new List<MonoBehaviour>();
	static int seenWidth = -1, seenHeight = -1;

	public static void UpdateSelection()
	{
	}

	public static GUIStyle StyleEditor(Element2D e)
	{
		return plainStyle;
	}

	public static void SubscribeToResolutionUpdates(MonoBehaviour listener)
	{
		listeners.Add(listener);
	}

	/// <summary>
	/// Converts every element still laid out for another screen size and tells the subscribers when the screen size changed.
	/// </summary>
	static void CheckResolution()
	{
		if (Screen.width == seenWidth && Screen.height == seenHeight)
		{
			return;
		}
		// The first size seen only fits elements; listeners hear of later changes. Destroyed
		// listeners compare equal to null and are dropped, and a copy is iterated so handlers may
		// subscribe.
		bool first = seenWidth < 0;
		seenWidth = Screen.width;
		seenHeight = Screen.height;
		foreach (Element2D e in UnityEngine.Object.FindObjectsOfType(typeof(Element2D)))
		{
			Fit(e);
		}
		if (first)
		{
			return;
		}
		listeners.RemoveAll(l => l == null);
		foreach (MonoBehaviour l in listeners.ToArray())
		{
			l.gameObject.SendMessage("OnResolutionChanged");
		}
	}

	/// <summary>
	/// Brings the element's rect from the resolution it was laid out for to the screen's, its parent element first.
	/// </summary>
	static void Fit(Element2D e)
	{
		if (e.screenWidth == Screen.width && e.screenHeight == Screen.height)
		{
			return;
		}
		// Parents are fitted before the element itself.
		Transform parent = e.transform.parent;
		Element2D p = parent != null ? parent.GetComponent<Element2D>() : null;
		if (p != null)
		{
			Fit(p);
		}
		// Fitting the parent moves its child elements along, this one among them.
		if (e.screenWidth != Screen.width || e.screenHeight != Screen.height)
		{
			e.OnResolutionChanged(e.screenWidth, e.screenHeight);
		}
	}

	static Element2D Find(string id)
	{
		CheckResolution();
		Element2D e;
		// The cache is rebuilt when the id is absent, its element destroyed or renamed. On
		// duplicate identifiers the first found wins; each missing id is warned about once.
		if (!elements.TryGetValue(id, out e) || e == null || e.identifier != id)
		{
			e = null;
			elements.Clear();
			foreach (Element2D c in UnityEngine.Object.FindObjectsOfType(typeof(Element2D)))
			{
				Fit(c);
				if (!elements.ContainsKey(c.identifier))
				{
					elements[c.identifier] = c;
				}
			}
			if (!elements.TryGetValue(id, out e))
			{
				if (warned.Add(id))
				{
					Debug.LogWarning("Master2D: no Element2D with the identifier \"" + id + "\"");
				}
				return null;
			}
		}
		Fit(e);
		return e;
	}

	public static Element2D GetElement2D(string id)
	{
		return Find(id);
	}

	public static Rect Rectangle(string elementId)
	{
		Element2D e = Find(elementId);
		return e != null ? e.rect : new Rect();
	}

	public static Rect Rectangle(string elementId, int column, int row)
	{
		Element2D e = Find(elementId);
		if (e == null)
		{
			return new Rect();
		}
		e.tableSettings.UpdateArrays();
		// Column or row i spans edge i-1 to edge i, with edge -1 being 0, so indices start at 0.
		return Cell(e.rect, Edge(e.tableSettings.columnWidths, column - 1), Edge(e.tableSettings.columnWidths, column),
			Edge(e.tableSettings.rowHeights, row - 1), Edge(e.tableSettings.rowHeights, row));
	}

	public static Rect RectangleRow(string elementId, int row)
	{
		Element2D e = Find(elementId);
		if (e == null)
		{
			return new Rect();
		}
		e.tableSettings.UpdateArrays();
		return Cell(e.rect, 0, 1, Edge(e.tableSettings.rowHeights, row - 1), Edge(e.tableSettings.rowHeights, row));
	}

	/// <summary>
	/// The far edge (0..1 of the table) of column or row i; past the last one they go on with the last one's size.
	/// </summary>
	static float Edge(List<float> edges, int i)
	{
		// Past the list the last size repeats: edges [0.25, 0.5] and i = 3 give 0.5 + 2 × 0.25 =
		// 1.0. An empty list gives size 1, so index 0 covers the whole table.
		if (i < 0)
		{
			return 0;
		}
		if (i < edges.Count)
		{
			return edges[i];
		}
		float last = edges.Count > 0 ? edges[edges.Count - 1] : 0;
		float size = edges.Count > 0 ? last - (edges.Count > 1 ? edges[edges.Count - 2] : 0) : 1;
		return last + (i - edges.Count + 1) * size;
	}

	static Rect Cell(Rect r, float left, float right, float top, float bottom)
	{
		Vector2 min = Aspect.TransformFromRect(new Vector2(left, top), r);
		Vector2 max = Aspect.TransformFromRect(new Vector2(right, bottom), r);
		return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
	}

	public static void Image(string elementId)
	{
		Element2D e = Find(elementId);
		if (e == null)
		{
			return;
		}
		// DrawContent sets GUI.depth and may reset GUI.matrix to identity, so both are restored;
		// SendMessage reaches its private method by name.
		int depth = GUI.depth;
		Matrix4x4 matrix = GUI.matrix;
		e.gameObject.SendMessage("DrawContent");
		GUI.depth = depth;
		GUI.matrix = matrix;
	}

	static readonly Vector2[] outlineOffsets = { new Vector2(1, 1), new Vector2(1, -1), new Vector2(-1, 1), new Vector2(-1, -1) };

	public static void TextWithOutline(Rect r, string text, GUIStyle style)
	{
		TextWithOutline(r, text, style, Color.black, outlineOffsets);
	}

	public static void TextWithOutline(Rect r, string text, GUIStyle style, Color outline, params Vector2[] offsets)
	{
		// Outline copies use white text tinted through GUI.color with the outline color, its alpha
		// scaled by the current alpha; the text is then drawn on top in the original style and
		// color. By default that is black at the four diagonal 1 px offsets.
		GUIStyle copy = new GUIStyle(style);
		copy.normal.textColor = Color.white;
		Color color = GUI.color;
		GUI.color = new Color(outline.r, outline.g, outline.b, outline.a * color.a);
		foreach (Vector2 offset in offsets)
		{
			GUI.Label(new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height), text, copy);
		}
		GUI.color = color;
		GUI.Label(r, text, style);
	}

	public static void TextWithDropShadow(Rect r, string text, GUIStyle style)
	{
		// A drop shadow is an outline with one offset, black at (1,1) by default.
		TextWithOutline(r, text, style, Color.black, new Vector2(1, 1));
	}

	public static void TextWithDropShadow(Rect r, string text, GUIStyle style, Color shadow, Vector2 offset)
	{
		TextWithOutline(r, text, style, shadow, offset);
	}

	public static void TextWithDropShadow(string elementId, string text, GUIStyle style)
	{
		TextWithDropShadow(Find(elementId), text, style, Color.black, new Vector2(1, 1));
	}

	public static void TextWithDropShadow(string elementId, string text, GUIStyle style, Color shadow, Vector2 offset)
	{
		TextWithDropShadow(Find(elementId), text, style, shadow, offset);
	}

	public static void TextWithDropShadow(Element2D element, string text, GUIStyle style, Color shadow, Vector2 offset)
	{
		// An unknown identifier arrives as null and draws nothing; Fit keeps the rect in step with
		// the current screen.
		if (element == null)
		{
			return;
		}
		Fit(element);
		TextWithOutline(element.rect, text, style, shadow, offset);
	}
}
