// Stand-in for Unity's engine: joints (a SpringJoint keeps its body within maxDistance).
namespace UnityEngine {
	public class Joint : Component {
		public Rigidbody connectedBody;
	}
	public class SpringJoint : Joint {
		public float spring = 10, minDistance, maxDistance;
	}
	public class ConfigurableJoint : Joint {
	}
}
