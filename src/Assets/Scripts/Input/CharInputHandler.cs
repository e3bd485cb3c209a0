/*
 * Routes player input actions to the character's subsystems through the Char reference c. Nearly
 * every action first checks c.control.swingControl: walking, crouching and blocking act only on
 * the ground body, while swing and grapple-length commands act only while the character hangs from
 * the rope. Most actions are further gated by permission flags on c.controls.
 */
using UnityEngine;

public class CharInputHandler : MonoBehaviour
{
    public Char c;
    bool lookUp, lookDown;

    public void Walk(float xMove, float yMove)
    {
        if (!c.control.swingControl) c.groundControl.Move(xMove, yMove);
    }
    public void StartCrouch()
    {
        // Crouching is ignored in the 3D ground mode. Otherwise a crouch also releases a wall
        // stick, and that release runs even in swing mode.
        if (!c.controls.allowMovement || c.groundControl.mode == CharGroundControl.Mode._3D) return;        
        if (!c.control.swingControl) c.groundControl.StartCrouching();
        if (c.groundControl.isSticking) c.groundControl.StopSticking();
        
    }
    public void StopCrouch()
    {
        if (!c.control.swingControl) c.groundControl.StopCrouching();
    }
    public void StartBlock()
    {
        if (c.control.swingControl) return;
        if (!c.controls.allowAttack) return;
        c.player.StartBlock();
    }
    public void StopBlock()
    {
        if (!c.control.swingControl) c.player.StopBlock();
    }
    public void Jump()
    {
        if (c.control.swingControl)
        {
            // While swinging, jump becomes a tap of the grapple gun, a start followed at once by a
            // stop, but only if that gun is the active weapon and is active.
            if (c.weaponControl.activeWeapon.name == Weapons.GrappleGun &&
                c.weaponControl.activeWeapon.active)
            {
                c.weaponControl.StartUse();
                c.weaponControl.StopUse();
            }
        }
        else if (c.controls.allowJump)
        {
            // Checks run in priority order: a wall jump from a stick when wall jumps are allowed,
            // then a wall jump while climbing, then a normal jump when grounded. Airborne with
            // none of these, nothing happens.
            if (c.groundControl.isSticking && c.groundControl.allowWallJump)
            {
                c.jump.WallJump();
            }
            else if (c.groundControl.isClimbing)
            {
                c.jump.WallJump();
            }
            else if (c.groundControl.isGrounded)
            {
                c.jump.Jump();
            }
        }
    }

    public void SwitchWeapon()
    {
        if (!c.controls.allowWeaponSwitch) return;
        c.weaponControl.SwitchWeapon(true);
    }
    public void SwitchWeapon(int index)
    {
        if (!c.controls.allowWeaponSwitch) return;
        c.weaponControl.SwitchWeapon(index);
    }

    public void Use()
    {
        if (!c.controls.allowAttack) return;
        c.weaponControl.StartUse();
        if (c.groundControl.isSticking) c.groundControl.StopSticking();
    }
    public void StopUse()
    {
        // This is not gated by allowAttack, so a use that started before attacks were disabled can
        // still be stopped.
        c.weaponControl.StopUse();
    }

    public void SwingLeft()
    {
        if (c.control.swingControl && c.controls.allowMovement) c.swingControl.Left();
    }
    public void SwingRight()
    {
        if (c.control.swingControl && c.controls.allowMovement) c.swingControl.Right();
    }
    public void NoSwing()
    {
        if (c.control.swingControl) c.swingControl.NoSwing();
    }
    public void ExpandGrapple()
    {
        if (c.control.swingControl && c.controls.allowMovement) c.swingControl.Down();
    }
    public void ContractGrapple()
    {
        if (c.control.swingControl && c.controls.allowMovement) c.swingControl.Up();
    }
    

    public void LookUp()
    {
    }
    public void LookDown()
    {
    }
    public void NoLook()
    {
    }
    public void AnyKey()
    {
        if (c.controls.allowControls) c.idle.ResetIdleTime();
    }
}
