using UnityEngine;

/// <summary>
/// Utility used to put the character shadow in the correct rendering sequence. Add this to the
/// GameObject with the MeshRenderer that you want the character's shadow to draw in front of in
/// the 2D drawing sequence.
/// </summary>
[AddComponentMenu("")]
public class CharacterShadowHelper : MonoBehaviour
{
  private CharacterShadow shadow;  // Character shadow to be drawn before this object

  /// <summary>
  /// Initialize the shadow variable
  /// </summary>
  private void Start()
  {
    // Cache the shadow for the character
    shadow = transform.parent.GetComponent<CharacterShadow>();
  }

  /// <summary>
  /// Call CharacterShadow.OnPreCull() before this object is drawn
  /// </summary>
  private void OnWillRenderObject()
  {
    // Unity calls this before each camera renders this renderer, so the shadow's pre-cull work
    // runs right before this object draws.
    shadow.OnPreCull();
  }

  /// <summary>
  /// Call CharacterShadow.OnPostRender() after this object is drawn
  /// </summary>
  private void OnRenderObject()
  {
    // Called after the object is drawn, closing the pair opened in OnWillRenderObject.
    shadow.OnPostRender();
  }
}
