// Stand-in for Unity's engine: Material (holds its shader and properties) and Shader.
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Shader : Object {
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		/// <summary>
		/// Unlike Unity, which gives null for an unknown shader, any name yields a shader, one
		/// cached instance per name.
		/// </summary>
		public static Shader Find(string name) {
			Shader s;
			if (!found.TryGetValue(name, out s)) { found[name] = s = new Shader { name = name }; }
			return s;
		}
	}

	public sealed class Material : Object {
		Dictionary<string, object> props = new Dictionary<string, object> { { "_Color", Color.white }, { "_MainTex", null } };
		internal Renderer owner;
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; name = ""; }
		public Material(string contents) {
			int a = contents.IndexOf('"'), b = a < 0 ? -1 : contents.IndexOf('"', a + 1);
			shader = new Shader { name = b > a ? contents.Substring(a + 1, b - a - 1) : "" };
			name = "";
		}
		public Material(Material source) { shader = source.shader; name = source.name; CopyPropertiesFromMaterial(source); }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public bool HasProperty(string propertyName) { return props.ContainsKey(propertyName); }
		public void SetColor(string propertyName, Color color) { props[propertyName] = color; }
		public Color GetColor(string propertyName) { object v; return props.TryGetValue(propertyName, out v) && v is Color ? (Color)v : new Color(); }
		public void SetFloat(string propertyName, float value) { props[propertyName] = value; }
		public float GetFloat(string propertyName) { object v; return props.TryGetValue(propertyName, out v) && v is float ? (float)v : 0; }
		public void SetTexture(string propertyName, Texture texture) { props[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { object v; props.TryGetValue(propertyName, out v); return v as Texture; }
		/// <summary>
		/// Does nothing and returns true, unlike Unity.
		/// </summary>
		public bool SetPass(int pass) { return true; }
		public void CopyPropertiesFromMaterial(Material mat) { props = new Dictionary<string, object>(mat.props); }
	}
}
