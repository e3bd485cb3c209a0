// Stand-in for Unity's engine: Camera (real perspective/orthographic projection from its transform) and CameraClearFlags.
using System;
using System.Linq;

namespace UnityEngine {
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

	public sealed class Camera : Behaviour {
		public static Camera main { get { return Engine.Live<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); } }
		public static Camera current { get; internal set; }
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, orthographicSize = 5, depth;
		public bool isOrthoGraphic;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		public int cullingMask = -1;
		public RenderTexture targetTexture;
		public Rect rect = new Rect(0, 0, 1, 1);
		float setAspect = -1;
		Vector2 Target { get { return targetTexture != null ? new Vector2(targetTexture.width, targetTexture.height) : new Vector2(Screen.width, Screen.height); } }
		public Rect pixelRect {
			get { Vector2 t = Target; return new Rect(rect.x * t.x, rect.y * t.y, rect.width * t.x, rect.height * t.y); }
			set { Vector2 t = Target; rect = new Rect(value.x / t.x, value.y / t.y, value.width / t.x, value.height / t.y); }
		}
		public float aspect { get { Rect p = pixelRect; return setAspect > 0 ? setAspect : p.width / p.height; } set { setAspect = value; } }
		public Matrix4x4 projectionMatrix {
			get {
				float a = aspect;
				return isOrthoGraphic ? Matrix4x4.Ortho(-orthographicSize * a, orthographicSize * a, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane)
					: Matrix4x4.Perspective(fieldOfView, a, nearClipPlane, farClipPlane);
			}
		}
		float HalfHeight(float z) { return isOrthoGraphic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
		public Vector3 ScreenToWorldPoint(Vector3 position) {
			Rect p = pixelRect;
			float hh = HalfHeight(position.z);
			var l = new Vector3(((position.x - p.x) / p.width - 0.5f) * 2 * hh * aspect, ((position.y - p.y) / p.height - 0.5f) * 2 * hh, position.z);
			return transform.position + transform.rotation * l;
		}
		/// <summary>
		/// Renders nothing, unlike Unity, which draws the camera's view into its target.
		/// </summary>
		public void Render() { }
	}
}
