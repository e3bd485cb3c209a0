/*
 * Switches the character between two bodies, a ground controller and a rope-swing rigidbody,
 * toggling them so that one is active. The swingControl flag picks which body the transform,
 * position, velocity and bounds properties read and write. ToGroundControl and ToSwingControl
 * carry position, velocity, the graphics parent and the shadow target across when the mode
 * changes. Facing is kept in _direction as plain left or right and is mapped through MovementAxis
 * into world space before it is applied to both bodies and the model.
 */
using UnityEngine;

public class CharControl : MonoBehaviour
{
    MovementAxis ma;

    public GameObject charModel;
    public Char character;
    public Transform _targetBone;
    
    [HideInInspector]
    public CharacterShadow shadow;

    bool _swingControl;
    Vector3 _direction;
    public float speedMultiplier = 1;


    public Transform targetBone
    {
        get
        {
            // Inside this class, this.transform resolves to the hiding transform property below.
            // The fallback is therefore the active body's transform, not this component's.
            return _targetBone == null ? this.transform : _targetBone;
        }
    }
    

    public bool swingControl
    {
        get
        {
            return _swingControl;
        }
    }
    public Vector3 direction
    {
        get
        {
            return _direction;
        }
        set
        {
            // Any input is reduced to left or right by the sign of x. Zero or negative x counts as
            // left, so (0.3, 5, 0) becomes right.
            if (value.x > 0)
                value = Vector3.right;
            else
                value = -Vector3.right;

            // Setting the current facing again does nothing, so there is no rotation and no
            // velocity flip.
            if (_direction == value)
                return;
                        
            // While on the rope with no swing state, turning around mirrors the horizontal
            // velocity, so (4, -2, 0) becomes (-4, -2, 0).
            if (_swingControl && character.initGrapple.swingState == InitGrapple.State.None)
            {
                character.swingControl.rigidbody.isKinematic = false;
                character.swingControl.rigidbody.velocity = new Vector3(
                    -character.swingControl.rigidbody.velocity.x,
                    character.swingControl.rigidbody.velocity.y,
                    character.swingControl.rigidbody.velocity.z);
            }

            // en men hack

            Vector3 olddir = _direction.x * ma.x + _direction.y * ma.y + _direction.z * ma.z;
            // Facings are mapped into world space through the MovementAxis vectors, so right gives
            // ma.x and left gives -ma.x. The old world direction goes to the rotate component,
            // while both bodies snap to the new one.
            character.rotate.Rotate(olddir);

            Vector3 newDir = value.x * ma.x + value.y * ma.y + value.z * ma.z;
            character.swingControl.transform.rotation = Quaternion.LookRotation(newDir);
            character.groundControl.transform.rotation = Quaternion.LookRotation(newDir);

            // On the very first assignment there is no old direction, so the model's rotation is
            // left alone.
            if (_direction != Vector3.zero)
                charModel.transform.rotation = Quaternion.LookRotation(olddir);

            _direction = value;
        }
    }

    public Direction directionAsEnum
    {
        get
        {
            if (_direction.x > 0)
                return Direction.Right;
            else
                return Direction.Left;
        }
    }

    
    /// <summary>
    /// Hides the inherited transform, so callers get whichever body is active.
    /// </summary>
    public new Transform transform
    {
        get
        {
            if (swingControl)
                return character.swingControl.transform;
            return character.groundControl.transform;
        }
    }
    public Vector3 velocity
    {
        get
        {
            if (swingControl)
                return character.swingControl.rigidbody.velocity;
            return character.groundControl.velocity;
        }
        set
        {
            // On the ground, the value goes through SetForce instead of a direct write.
            if (swingControl)
                character.swingControl.rigidbody.velocity = value;
            else
                character.groundControl.SetForce(value);
        }
    }

    public Vector3 position
    {
        get
        {
            if (swingControl)
                return character.swingControl.transform.position;

            return character.groundControl.transform.position;
        }

        set
        {
            transform.position = value;
        }
    }
    public Bounds bounds
    {
        get
        {
            if (swingControl)
                return character.swingControl.collider.bounds;
            return character.groundControl.collider.bounds;
        }
    }

    void Awake()
    {
        ma = GetComponent<MovementAxis>();
    }

    void Start()
    {
        // Requires an object tagged ShadowSystem that carries a CharacterShadow.
        shadow = GameObject.FindGameObjectWithTag("ShadowSystem").GetComponent<CharacterShadow>();

        ToGroundControl();

        // Assigning left and then right makes the second assignment see a nonzero previous facing.
        // The full setter path, including the model rotation, then runs, and the character starts
        // facing right.
        direction = -Vector3.right;
        direction = Vector3.right;

        shadow.target = character.groundControl.gameObject;
    }



    public void SetCharModelDirHard(Vector3 dir)
    {
        // A zero direction is skipped, and both bodies keep their rotation.
        if (dir == Vector3.zero)
            return;

        character.swingControl.transform.rotation = Quaternion.LookRotation(dir);
        character.groundControl.transform.rotation = Quaternion.LookRotation(dir);        
    }
    public void RealignChar()
    {
        RealignChar(directionAsEnum);
    }
    public void RealignChar(Vector3 direction)
    {
        Vector3 olddir = _direction.x * ma.x + _direction.y * ma.y + _direction.z * ma.z;

        Vector3 newDirection = direction.x * ma.x + direction.y * ma.y + direction.z * ma.z;
        // Refuses while no facing has been set yet. Unlike the direction setter, this stores the
        // value as given, with no reduction to left or right, no same-value shortcut and no
        // velocity flip.
        if (olddir == Vector3.zero)
        {
            Debug.LogWarning("stopped because of invalid wantedDir");
            return;
        }

        character.rotate.Rotate(olddir);

        character.swingControl.transform.rotation = Quaternion.LookRotation(newDirection);
        character.groundControl.transform.rotation = Quaternion.LookRotation(newDirection);
        charModel.transform.rotation = Quaternion.LookRotation(olddir);
        _direction = direction;
    }
    public void RealignChar(Direction direction)
    {
        RealignChar(DirEnumToVec(direction));
    }
    public Vector3 DirEnumToVec(Direction dir)
    {
        if (dir == Direction.Left)
            return -Vector3.right;
        else
            return Vector3.right;
    }
    public void RotateToDir()
    {
        character.swingControl.transform.rotation = Quaternion.LookRotation(_direction);
        character.groundControl.transform.rotation = Quaternion.LookRotation(_direction);
    }

    /// <summary>
    /// A point at exactly the same x counts as not faced, whichever way the character looks.
    /// </summary>
    public bool isFacing(Vector3 point)
    {
        if (direction.x > 0)
            return point.x > position.x;
        else
            return point.x < position.x;
    }

    public void ToGroundControl()
    {
        // Any active swing is ended first, and then the ground body takes over at the swing body's
        // position.
        if (character.initGrapple.swingState == InitGrapple.State.Swinging)
            character.initGrapple.StopSwing();

        _swingControl = false;
        character.groundControl.transform.position =
            character.swingControl.transform.position;

        character.charGfx.transform.parent = character.groundControl.transform;

        character.swingControl.gameObject.active = false;
        character.groundControl.gameObject.active = true;

        // Velocity is copied after the ground body is activated, which carries the swing momentum
        // over.
        character.groundControl.velocity = character.swingControl.rigidbody.velocity;

        shadow.target = character.groundControl.gameObject;

        // Resets the graphics' pitch to level, keeping yaw and roll.
        if (character.charGfx.transform.eulerAngles.x < 180)
            character.charGfx.transform.eulerAngles = new Vector3(360, character.charGfx.transform.eulerAngles.y, character.charGfx.transform.eulerAngles.z);
        else
            character.charGfx.transform.eulerAngles = new Vector3(0, character.charGfx.transform.eulerAngles.y, character.charGfx.transform.eulerAngles.z);
        
    }

    public void ToSwingControl()
    {
        _swingControl = true;
        character.swingControl.transform.position =
            character.groundControl.transform.position;

        character.charGfx.transform.parent = character.swingControl.transform;

        character.swingControl.gameObject.active = true;
        character.groundControl.gameObject.active = false;
        // The rigidbody is made non-kinematic before the ground velocity is handed over to it.
        character.swingControl.rigidbody.isKinematic = false;
        character.swingControl.rigidbody.velocity =
            character.groundControl.velocity;

        shadow.target = character.swingControl.gameObject;

        if (character.charGfx.transform.eulerAngles.x < 180)
            character.charGfx.transform.eulerAngles = new Vector3(360, character.charGfx.transform.eulerAngles.y, character.charGfx.transform.eulerAngles.z);
        else
            character.charGfx.transform.eulerAngles = new Vector3(0, character.charGfx.transform.eulerAngles.y, character.charGfx.transform.eulerAngles.z);
    }


    public void SetDirection(Direction dir)
    {
        if (dir == Direction.Left)
            direction = -Vector3.right;
        else
            direction = Vector3.right;
    }

    public void DistributeAnimEvents(string to)
    {
        // Expects a string such as 'GrappleGun_action'. The part before the first underscore must
        // name a Weapons member, or Enum.Parse throws, and the second part is sent as the message.
        // Any further parts are ignored, and without an underscore, tmp[1] is out of range.
        string[] tmp = to.Split('_');
        string weapon = tmp[0];
        string action = tmp[1];

        character.weaponControl.SendMessageToWeapon((Weapons)System.Enum.Parse(typeof(Weapons), weapon), action);
    }
    
}
