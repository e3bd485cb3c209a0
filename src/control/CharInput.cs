/*
 * Polls the keyboard and axes every frame and turns them into calls on the character's input
 * handler, skipping frames while the player is dead or time is stopped. Idle time, the look-down
 * latch and the held state of use carry over between frames, so some actions fire once per press
 * and release. Crouch and block change only while not swinging, and only when the wanted state
 * differs from the current one.
 */
using UnityEngine;
using System.Collections;

public class CharInput : MonoBehaviour {
  const float holdTimeForLook = 1;
  const float idleTimeForLook = 1;
  public Char character;

	bool use = false;
	
	private bool lookingDown;
  
  IEnumerator Start() {
    var inputHandler = character.inputHandler;
    float idleTime = 0;
    while (true) {
      // Skipped frames do not advance idleTime, and key presses made during them are not seen.
      if (!character.player.alive || Time.timeScale == 0) {yield return null;continue;}
      
      inputHandler.Walk(Input.GetAxis("Horizontal"),Input.GetAxis("Vertical"));
      
      bool look = false;
			if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S)) {
			  // Down must be pressed after at least idleTimeForLook seconds with no keys. Pressing
			  // it resets idleTime further down, so on later frames the latch alone keeps the look
			  // going.
			  if (idleTime > idleTimeForLook || lookingDown) {
			    inputHandler.LookDown();
			    look = true;
			    lookingDown = true;
			  } else {
					lookingDown = false;
				}
			} else {
        lookingDown = false;
			}
			if (!look) {
			  inputHandler.NoLook();
			}

      if (Input.anyKey) {
        idleTime =  0;
      } else {
        idleTime += Time.deltaTime;
      }
      
      // Keys 1 to 9 select slots 0 to 8, and key 0 selects slot 9.
      if(Input.GetKeyDown(KeyCode.Alpha1)) inputHandler.SwitchWeapon(0);
      if(Input.GetKeyDown(KeyCode.Alpha2)) inputHandler.SwitchWeapon(1);
      if(Input.GetKeyDown(KeyCode.Alpha3)) inputHandler.SwitchWeapon(2);
      if(Input.GetKeyDown(KeyCode.Alpha4)) inputHandler.SwitchWeapon(3);
      if(Input.GetKeyDown(KeyCode.Alpha5)) inputHandler.SwitchWeapon(4);
      if(Input.GetKeyDown(KeyCode.Alpha6)) inputHandler.SwitchWeapon(5);
      if(Input.GetKeyDown(KeyCode.Alpha7)) inputHandler.SwitchWeapon(6);
      if(Input.GetKeyDown(KeyCode.Alpha8)) inputHandler.SwitchWeapon(7);
      if(Input.GetKeyDown(KeyCode.Alpha9)) inputHandler.SwitchWeapon(8);
      if(Input.GetKeyDown(KeyCode.Alpha0)) inputHandler.SwitchWeapon(9);

      if (!character.control.swingControl) {
        // Down also drives look-down above and grapple expanding further below, so holding it can
        // do all three.
        if (!character.groundControl.wantCrouch && (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S))) {
          inputHandler.StartCrouch();
        } else if (character.groundControl.wantCrouch && !(Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S))) {
          inputHandler.StopCrouch();
        }
        
        if (!character.player.blocking && Input.GetKey(KeyCode.X)) {
          inputHandler.StartBlock();
        } else if (character.player.blocking && !Input.GetKey(KeyCode.X)) {
          inputHandler.StopBlock();
        }
      }
      
      if (Input.GetKeyDown(KeyCode.Space)) {
        inputHandler.Jump();
      }
      
      // The call without arguments is sent on either Shift key or C, apart from the numbered
      // slots.
      if (Input.GetKeyDown(KeyCode.LeftShift)|| Input.GetKeyDown(KeyCode.RightShift) || Input.GetKeyDown(KeyCode.C)) {
        inputHandler.SwitchWeapon();
      }
      
      // use tracks the Z key, so Use fires once on press and StopUse once on release.
      if (Input.GetKey(KeyCode.Z)) {
				if (!use) {
					use = true;
          inputHandler.Use();
				}
			} else if (use) {
				use = false;
        inputHandler.StopUse();
			}
      
      if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W)) {
        inputHandler.ContractGrapple();
			}
			if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S)) {
			  inputHandler.ExpandGrapple();
			}
			
			if (Input.anyKey) inputHandler.AnyKey();
			
			bool swingPressed = false;
			// Left and right can both be sent in one frame. NoSwing is sent only when neither is
			// held.
			if (Input.GetKey(KeyCode.LeftArrow)|| Input.GetKey(KeyCode.A)) {
			  swingPressed = true;
			  inputHandler.SwingLeft();
			}
			if (Input.GetKey(KeyCode.RightArrow)|| Input.GetKey(KeyCode.D)) {
			  swingPressed = true;
			  inputHandler.SwingRight();
			}
			if (!swingPressed) inputHandler.NoSwing();
			
			yield return null;
    }
  }
}
