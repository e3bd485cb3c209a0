// Stand-in for Unity's engine: LayerMask and the layer names (built-in ones, then the game's own named ones from 9; 8 is its ground).
namespace UnityEngine {
	public struct LayerMask {
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", "", "CameraOccluder", "InvisiWallAndRefraction" };
		int mask;
		public int value { get { return mask; } set { mask = value; } }
		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }
		public static int NameToLayer(string layerName) { int i = System.Array.IndexOf(names, layerName); return string.IsNullOrEmpty(layerName) ? -1 : i; }
	}
}
