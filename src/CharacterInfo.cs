using UnityEngine;

/// <summary>
/// Character info.
/// </summary>
[System.Serializable]
public class CharacterInfo
{
    /// <summary>
    /// Equals the specified obj.
    /// </summary>
    /// <param name="obj">Object.</param>
    public override bool Equals(object obj)
    {
        CharacterInfo ci = obj as CharacterInfo;
        if (ci == null)
            return false;

        // Equality is by id and name, not by reference, so two separate instances with the same id
        // and name compare equal.
        return this == ci;
    }

    /// <summary>
    /// Equals the specified ci.
    /// </summary>
    /// <param name="ci">Ci.</param>
    public bool Equals(CharacterInfo ci)
    {
        return this == ci;
    }

    /// <summary>
    /// Gets the hash code.
    /// </summary>
    public override int GetHashCode()
    {
        // Uses the same fields as operator ==, so equal instances hash equal. Changing id or name
        // while the instance is a dictionary key breaks lookup.
        return id ^ (name == null ? 0 : name.GetHashCode());
    }

    /// <summary>
    /// Op the equality.
    /// </summary>
    /// <param name="a">The first character.</param>
    /// <param name="b">The second character.</param>
    public static bool operator ==(CharacterInfo a, CharacterInfo b)
    {
        // Also covers both arguments being null.
        if (object.ReferenceEquals(a, b))
        {
            return true;
        }

        // The casts to object keep these null checks from calling this operator again and
        // recursing.
        if (((object)a == null) || ((object)b == null))
        {
            return false;
        }

        return a.id == b.id && a.name == b.name;
    }

    /// <summary>
    /// Op the inequality.
    /// </summary>
    /// <param name="a">The first character.</param>
    /// <param name="b">The second character.</param>
    public static bool operator !=(CharacterInfo a, CharacterInfo b)
    {
        return !(a == b);
    }

    /// <summary>
    /// Name of the character that gets displayed.
    /// </summary>
    public string name;
    /// <summary>
    /// The ID of the character. This must be unique for each character. 
    /// </summary>
    public int id;
    /// <summary>
    /// The game prefab of the character.
    /// </summary>
    public GameObject gamePrefab;
    /// <summary>
    /// The turntable preview prefab of the character.
    /// </summary>
    public GameObject turntablePrefab;
    /// <summary>
    /// The image displayed in the character thumbnail when it is
    /// neither hovered nor selected.
    /// </summary>
    public Texture2D thumbnailNormal;
    /// <summary>
    /// The image displayed in the character thumbnail when it is
    /// hovered or selected.
    /// </summary>
    public Texture2D thumbnailActive;
    /// <summary>
    /// The large image of the character.
    /// </summary>
    public Texture2D largeImage;
    /// <summary>
    /// The in-game portrait of the character.
    /// </summary>
    public Texture2D gamePortrait;
}
