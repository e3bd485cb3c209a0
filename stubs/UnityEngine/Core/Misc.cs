// Stand-in for Unity's engine: attributes, small enums, yield instructions and WWW's URL helpers.
using System;
using System.Collections;

namespace UnityEngine {
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	public sealed class ExecuteInEditMode : Attribute { }
	/// <summary>
	/// These attributes carry no behaviour in this stub; in Unity the serializer and Inspector act
	/// on them.
	/// </summary>
	public sealed class HideInInspector : Attribute { }
	public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		internal Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum Space { Self = 1 }
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5 }

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour mb; internal IEnumerator it; internal string method;
		internal bool done, running; internal object wait; internal double until; internal int frame = -1;
	}

	public sealed class WWW {
		public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
		public static string UnEscapeURL(string s) { return System.Net.WebUtility.UrlDecode(s); }
	}
}

namespace UnityEngine.SocialPlatforms {
	public interface ISocialPlatform { }
}
