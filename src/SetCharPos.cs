/*
 * Pins one coordinate of the character's position to a fixed value every frame, which keeps the
 * character on a line or plane.
 */
using UnityEngine;

public class SetCharPos : MonoBehaviour {

    private Char _character;
    public float value;
    public ConstrainAxis axis = ConstrainAxis.zAxis;

    /// <summary>
    /// The Char lookup by tag is done once, on first use, then cached.
    /// </summary>
    private Char character{
        get {
            if(_character == null)
                _character = Utils.GetComponentWithTag<Char>("Char");
            return _character;
        }
    }

	/// <summary>
	/// Runs in LateUpdate so the snap applies after movement done in Update.
	/// </summary>
	void LateUpdate () {
        character.control.position = SnapPosition(character.control.position, value);
	}

    /// <summary>
    /// Example: axis zAxis, value 0, position (3, 1, 5) becomes (3, 1, 0).
    /// </summary>
    Vector3 SnapPosition(Vector3 position, float snapValue) {
        switch(axis) {
            case ConstrainAxis.xAxis:
                return new Vector3(snapValue, position.y, position.z);
            case ConstrainAxis.yAxis:
                return new Vector3(position.x, snapValue, position.z);
            case ConstrainAxis.zAxis:
                return new Vector3(position.x, position.y, snapValue);
            default:
                return position;
        }
    }
}
