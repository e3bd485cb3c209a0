using UnityEngine;

/// <summary>
/// The character's shadow: follows the target and is only drawn between OnPreCull and
/// OnPostRender, which CharacterShadowHelper calls around the drawing of the renderer it sits on.
/// </summary>
public class CharacterShadow : MonoBehaviour
{
  public GameObject target;  // object the shadow follows (the active character controller)

  private Renderer[] renderers;

  private void Start()
  {
    renderers = System.Array.FindAll(GetComponentsInChildren<Renderer>(), r => !r.GetComponent<CharacterShadowHelper>());
    SetVisible(false);
  }

  private void LateUpdate()
  {
    if (target != null)
      transform.position = target.transform.position;
  }

  public void OnPreCull()
  {
    SetVisible(true);
  }

  public void OnPostRender()
  {
    SetVisible(false);
  }

  private void SetVisible(bool visible)
  {
    foreach (Renderer r in renderers)
      r.enabled = visible;
  }
}
