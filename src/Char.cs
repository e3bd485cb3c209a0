/*
 * Gathers a character's components so that other scripts can reach them through one reference.
 * Awake finds each subsystem with GetComponentInChildren and a few scene objects with
 * GameObject.Find. It stores them in properties that anyone can read but only this class sets. A
 * missing piece only logs a warning and leaves its property null, so the failure surfaces later,
 * where that property is used. Unity runs every Awake before any Start for objects loaded with the
 * scene, so scripts that read these properties in Start see them filled.
 */
using UnityEngine;

public class Char : MonoBehaviour
{
    /// <summary>
    /// Set in the Inspector. Awake here only checks that it is assigned.
    /// </summary>
    public Renderer charRenderer;

    public CharControl control
    {
        get;
        private set;
    }
    public AnimationProperties animProperties
    {
        get;
        private set;
    }
    public CharGroundControl groundControl
    {
        get;
        private set;
    }

    public GrappleControl grappleControl
    {
        get;
        private set;
    }

    public CharSwingControl swingControl
    {
        get;
        private set;
    }

    public Rope rope
    {
        get;
        private set;
    }

    public CharJump jump
    {
        get;
        private set;
    }

    public CharInputHandler inputHandler
    {
        get;
        private set;
    }
    public InitGrapple initGrapple
    {
        get;
        private set;
    }
    public CharIdle idle
    {
        get;
        private set;
    }

    public Player player
    {
        get;
        private set;
    }
    public SpecialMoves specialMoves
    {
        get;
        private set;
    }

    public MovementAxis axes
    {
        get;
        private set;
    }
    public ControlsManager controls
    {
        get;
        private set;
    }

    public CharWeaponControl weaponControl
    {
        get;
        private set;
    }
    public Projectiles projectiles
    {
        get;
        private set;
    }

    public CharacterAnimationSets anim
    {
        get;
        private set;
    }    
    public CharAnim charAnim
    {
        get;
        private set;
    }

    public RotateCharacter rotate
    {
        get;
        private set;
    }

    public Animation animation
    {
        get;
        private set;
    }

    /// <summary>
    /// Filled with the first SkinnedMeshRenderer found under this object, which need not be the
    /// same renderer as charRenderer.
    /// </summary>
    public Renderer renderer
    {
        get;
        private set;
    }
    
    public HitFlash flash
    {
        get;
        private set;
    }

    public CamDirector camDirector
    {
        get;
        private set;
    }

    public Transform grappleNozzle
    {
        get;
        private set;
    }

    public Transform rightHand
    {
        get;
        private set;
    }
    public Transform leftHand
    {
        get;
        private set;
    }


    public GameObject hookGfx
    {
        get;
        private set;
    }
    public GameObject charGfx
    {
        get;
        private set;
    }

    void Awake()
    {
        if (!charRenderer) LogObjNotFound("charRenderer");
        

        // ControlsManager is constructed directly instead of being found on a child, so each Char
        // gets its own set of permission flags.
        controls = new ControlsManager();

        control = GetComponentInChildren<CharControl>();
        if (!control) LogNullRef(typeof(CharControl));

        animProperties = GetComponentInChildren<AnimationProperties>();
        if (!animProperties) LogNullRef(typeof(AnimationProperties));
        
        groundControl = GetComponentInChildren<CharGroundControl>();
        if (!groundControl) LogNullRef(typeof(CharGroundControl));

        grappleControl = GetComponentInChildren<GrappleControl>();
        if (!grappleControl) LogNullRef(typeof(GrappleControl));

        swingControl = GetComponentInChildren<CharSwingControl>();
        if (!swingControl) LogNullRef(typeof(CharSwingControl));

        rope = GetComponentInChildren<Rope>();
        if (!rope) LogNullRef(typeof(Rope));

        jump = GetComponentInChildren<CharJump>();
        if (!jump) LogNullRef(typeof(CharJump));

        inputHandler = GetComponentInChildren<CharInputHandler>();
        if (!inputHandler) LogNullRef(typeof(CharInputHandler));

        initGrapple = GetComponentInChildren<InitGrapple>();
        if (!initGrapple) LogNullRef(typeof(InitGrapple));

        idle = GetComponentInChildren<CharIdle>();
        if (!idle) LogNullRef(typeof(CharIdle));

        player = GetComponentInChildren<Player>();
        if (!player) LogNullRef(typeof(Player));

        specialMoves = GetComponentInChildren<SpecialMoves>();
        if(!specialMoves)LogNullRef(typeof(SpecialMoves));

        charAnim = GetComponentInChildren<CharAnim>();
        if (!charAnim) LogNullRef(typeof(CharAnim));

        rotate = GetComponentInChildren<RotateCharacter>();
        if (!rotate) LogNullRef(typeof(RotateCharacter));

        anim = GetComponentInChildren<CharacterAnimationSets>();
        if (!anim) LogNullRef(typeof(CharacterAnimationSets));

        animation = GetComponentInChildren<Animation>();
        if (!animation) LogNullRef(typeof(Animation));

        renderer = GetComponentInChildren<SkinnedMeshRenderer>();
        if (!renderer) LogNullRef(typeof(SkinnedMeshRenderer));

        flash = GetComponentInChildren<HitFlash>();
        if (!flash) LogNullRef(typeof(HitFlash));

        weaponControl = GetComponentInChildren<CharWeaponControl>();
        if (!weaponControl) LogNullRef(typeof(CharWeaponControl));

        // These lookups search the whole scene by name, not this object's children.
        // GameObject.Find returns only active objects, so an inactive object with one of these
        // names counts as missing.
        GameObject found = GameObject.Find("CamControl");
        camDirector = found ? found.GetComponentInChildren<CamDirector>() : null;
        if (!camDirector) LogNullRef(typeof(CamDirector));

        found = GameObject.Find("Projectiles");
        projectiles = found ? found.GetComponentInChildren<Projectiles>() : null;
        if (!projectiles) LogNullRef(typeof(Projectiles));

        found = GameObject.Find("GrappleNozzle");
        grappleNozzle = found ? found.transform : null;
        if (!grappleNozzle) LogObjNotFound("GrappleNozzle");

        found = GameObject.Find("RightHand");
        rightHand = found ? found.transform : null;
        if (!rightHand) LogObjNotFound("RightHand");

        found = GameObject.Find("LeftHand");
        leftHand = found ? found.transform : null;
        if (!leftHand) LogObjNotFound("LeftHand");

        hookGfx = GameObject.Find("Hook_GFX");
        if (!hookGfx) LogObjNotFound("Hook_GFX");

        charGfx = GameObject.Find("CharGfxBase");
        if (!charGfx) LogObjNotFound("CharGfxBase");

        // CharControl also fetches its own MovementAxis, with GetComponent on its own object.
        axes = GetComponentInChildren<MovementAxis>();
        if (!axes) LogNullRef(typeof(MovementAxis));

        // The camera is wired up only when a CamDirector was found, because InitCam dereferences
        // it.
        if (camDirector) InitCam();
    }

    void InitCam()
    {
        // Hands the PlayCam found under this character to the scene's CamDirector and to the
        // CameraControl, which is expected on the same object as CamDirector.
        PlayCam cam = GetComponentInChildren<PlayCam>();
        camDirector.playCam = cam;
        camDirector.GetComponent<CameraControl>().mainScript = cam;
    }

    void LogObjNotFound(string name)
    {
        Debug.LogWarning(string.Format("Char: couldn't find '{0}' in the scene", name));
    }
    /// <summary>
    /// Prints only the type's short name, for example 'CharJump'.
    /// </summary>
    void LogNullRef(System.Type type)
    {
        Debug.LogWarning(string.Format("Char: couldn't find '{0}' in any of my children", type.Name));
    }

}
