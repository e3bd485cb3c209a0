using UnityEngine;
using System.Collections;

public class AdditiveCameraScript : MonoBehaviour {
  //offset comes in as zero; the camera adds what it returns to the blended position
  public virtual void GetPositionOffset(ref Vector3 offset, Vector3 fwd, Vector3 up) {
  }
}
