using UnityEngine;
using System.Collections.Generic;

// plays "idle", "block frame"... as the active weapon's variant ("idle staff", "block staff frame") where there is one
public class CharacterAnimationSets : MonoBehaviour
{
    Animation anim;
    Char character;
    /// <summary>
    /// Maps each requested name to the clip actually started, so Blend, Stop and the indexer
    /// address that clip even after the weapon changes.
    /// </summary>
    Dictionary<string, string> playing = new Dictionary<string, string>();

    void Awake()
    {
        anim = GetComponentInChildren<Animation>();
        character = Utils.GetComponentInParents<Char>(transform);
    }

    public AnimationState this[string name]
    {
        get { return anim[Current(name)]; }
    }

    public void CrossFade(string name)
    {
        playing[name] = Variant(name);
        anim.CrossFade(playing[name]);
    }

    public void Blend(string name, float targetWeight, float fadeLength)
    {
        anim.Blend(Current(name), targetWeight, fadeLength);
    }

    public void Stop(string name)
    {
        anim.Stop(Current(name));
        playing.Remove(name);
    }

    string Current(string name)
    {
        string played;
        return playing.TryGetValue(name, out played) ? played : Variant(name);
    }

    string Variant(string name)
    {
        string set = WeaponSet();
        if (set == null)
            return name;
        int space = name.IndexOf(' ');
        // The weapon set goes after the first word: "idle" becomes "idle staff", and "block frame"
        // becomes "block staff frame".
        string variant = space < 0 ? name + " " + set : name.Substring(0, space) + " " + set + name.Substring(space);
        // Falls back to the plain name when the Animation has no such clip.
        return anim[variant] != null ? variant : name;
    }

    string WeaponSet()
    {
        Weapon weapon = character && character.weaponControl ? character.weaponControl.activeWeapon : null;
        if (weapon == null)
            return null;
        switch (weapon.name)
        {
            case Weapons.Staff:
                return "staff";
            case Weapons.Nunchucks:
                return "nunchuck";
        }
        return null;
    }
}
