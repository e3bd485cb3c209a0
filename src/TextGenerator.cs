/*
 * Renders strings into textures with an offscreen orthographic camera. The scene is a GUIText
 * foreground plus a fixed pool of GUIText children used as drop shadows, all on textRenderLayer,
 * which is the only layer the camera culls for. The GetText overloads fill in defaults and cache
 * results under a key built from text, font, size, colors and offsets, so CreateText runs once per
 * distinct combination. CreateText sets up the texts, measures their combined screen rect, renders
 * once, and copies that region into a new Texture2D.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextGenerator : MonoBehaviour
{

    GUIText foreground;
    GUIText[] dropshadows;
    public LayerMask textRenderLayer;

    public Font font;
    public Color foregroundColor = Color.white;
    public Color dropshadowColor = Color.black;
    public Vector2[] offsets;

    Camera cam;

    public int textureWidth = 1024;
    public int textureHeight = 128;
    public int fontSize = 22;
    public int dropShadowCount = 8;

    Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();



    void Awake()
    {
        transform.parent = null;
        // As a GUIText position, Vector3.up anchors the text at the top-left of the viewport.
        transform.position = Vector3.up;
        transform.rotation = Quaternion.identity;
        transform.localScale = Vector3.one;

        gameObject.layer = Utils.ToLayerNumber(textRenderLayer);

        cam = gameObject.AddComponent<Camera>();
        cam.isOrthoGraphic = true;
		
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.backgroundColor = Color.clear;
        cam.cullingMask = textRenderLayer;


        gameObject.AddComponent<GUILayer>();

        // The text must fit in textureWidth x textureHeight. The texture uses a 16-bit depth
        // buffer.
        RenderTexture texture = new RenderTexture(textureWidth, textureHeight, 16);
        cam.targetTexture = texture;

        foreground = gameObject.AddComponent<GUIText>();
        dropshadows = new GUIText[dropShadowCount];

        for (int i = 0; i < dropShadowCount; ++i)
        {
            GameObject g = new GameObject("dropshadow " + i);
            g.layer = Utils.ToLayerNumber(textRenderLayer);
            g.transform.parent = transform;
            // Shadows sit at the same viewport point as the foreground, with a smaller z.
            g.transform.position = Vector3.up + Vector3.forward * -0.1f;
            dropshadows[i] = g.AddComponent<GUIText>();
        }
        // The camera is disabled so it renders only on the explicit Render call in CreateText.
        cam.enabled = false;
    }

    public void SetFont(Font newFont)
    {
        font = newFont;
    }

    void SetFont(Font f, ref GUIText gt)
    {
        gt.font = f;
    }

    public Texture2D GetText(string text)
    {
        return GetText(text, font, fontSize, foregroundColor, dropshadowColor, offsets);
    }

    public Texture2D GetText(string text, int fontSize)
    {
        return GetText(text, font, fontSize, foregroundColor, dropshadowColor, offsets);
    }
    public Texture2D GetText(string text, int fontSize, params Vector2[] offsets)
    {
        return GetText(text, font, fontSize, foregroundColor, dropshadowColor, offsets);
    }
	public Texture2D GetText(string text, int fontSize, Color foreground, params Vector2[] offsets)
	{
		return GetText(text, font, fontSize, foreground, dropshadowColor, offsets);
	}
	
	public Texture2D GetText(string text, Font font, int fontSize, Color foregroundColor, Color backgroundColor, params Vector2[] offsets)
    {
        // Each offset is appended to the key, so the same text with different shadows is cached
        // separately. Nothing here removes entries.
        string key = text + "|" + font + "|" + fontSize + "|" + foregroundColor + "|" + backgroundColor;
        foreach (Vector2 o in offsets)
            key += "|" + o;
        if (!textures.ContainsKey(key))
            textures.Add(key, CreateText(text, font, fontSize, foregroundColor, backgroundColor, offsets));
        return textures[key];
    }

    Rect Ceil(Rect c)
    {
        c.x = Mathf.Ceil(c.x);
        c.y = Mathf.Ceil(c.y);
        c.width = Mathf.Ceil(c.width);
        c.height = Mathf.Ceil(c.height);
        return c;
    }

    //this should be called very rariely... only every time you add a huge amount of new text
    Texture2D CreateText(string text, Font font, int fontSize, Color foregroundColor, Color backgroundColor, params Vector2[] offsets)
    {
        SetFont(font, ref foreground);

        // Tracks the smallest x and largest y, starting from 0, and every layer is shifted by
        // them. Example: offsets (-2,3) and (1,-1) give minOffsets (-2,3), foreground offset
        // (2,-3), and shadow offsets (0,0) and (3,-4).
        Vector2 minOffsets = new Vector2(0, 0);

        foreach (Vector2 o in offsets)
        {
            minOffsets.x = Mathf.Min(minOffsets.x, o.x);
            minOffsets.y = Mathf.Max(minOffsets.y, o.y); // the text hangs from the top edge: nothing may rise above it
        }

		foreground.material.color = foregroundColor;
        foreground.fontSize = fontSize;
        foreground.text = text;
		for (int i = 0; i < dropshadows.Length; ++i)
		{
			GUIText dropshadow = dropshadows[i];
			dropshadow.fontSize = fontSize;
			dropshadow.text = text;
			dropshadow.font = font;
			// Only the first offsets.Length shadows are used. The rest are made transparent, and
			// offsets beyond the pool size are ignored.
			if (i < offsets.Length) {
				dropshadow.pixelOffset = (offsets[i] - minOffsets);
				dropshadow.material.color = backgroundColor;
			}
				else {
					dropshadow.material.color = Color.clear;
				}	
		}

		foreground.pixelOffset = -minOffsets;
        // The rect is merged with each used shadow's rect and rounded up to whole pixels after
        // every step.
        Rect r = foreground.GetScreenRect(cam);
        r = Ceil(r);

        for (int i = 0; i < offsets.Length && i < dropshadows.Length; ++i)
        {
            r = r.Merge(dropshadows[i].GetScreenRect(cam));
            r = Ceil(r);
        }

        // Renders the Camera added in Awake once, then makes its target active so ReadPixels reads
        // from it.
        camera.Render();
        RenderTexture.active = cam.targetTexture;

        Texture2D retVal = new Texture2D((int)r.width, (int)r.height, TextureFormat.ARGB32, false);
		retVal.wrapMode = TextureWrapMode.Clamp;
	
        // On OS X platforms the rows are read from the top of the render texture, and elsewhere
        // from y=0.
        if (Application.platform == RuntimePlatform.OSXDashboardPlayer ||
            Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.OSXWebPlayer)
            r.y = RenderTexture.active.height - r.height;
        else
            r.y = 0;

        r.width += 1;//it seemed to lose 1 pixel otherwise 
        retVal.ReadPixels(r, 0, 0, false);

        // Uploads the pixels without generating mipmaps. Clearing the active render texture
        // afterwards restores default reads.
        retVal.Apply(false);

        RenderTexture.active = null;

        return retVal;
    }
}
