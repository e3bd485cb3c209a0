using UnityEngine;

/// <summary>
/// Character display.
/// </summary>
public abstract class CharacterDisplay : GUIScreen
{
    /// <summary>
    /// Gets the character.
    /// </summary>
    /// <value>The character.</value>
    public CharacterInfo character
    {
        get
        {
            return _character;
        }
    }
    /// <summary>
    /// The character that is displayed.
    /// </summary>
    CharacterInfo _character;

    /// <summary>
    /// Sets the character.
    /// </summary>
    /// <param name="newCharacter">New character.</param>
    public void SetCharacter(CharacterInfo newCharacter)
    {
        // OnCharacterChange runs before _character is updated, so an override can still read the
        // previous value through character. Passing the same instance again skips it.
        if (character != newCharacter)
            OnCharacterChange(newCharacter);

        _character = newCharacter;
    }

    /// <summary>
    /// Raises the character change event.
    /// </summary>
    /// <param name="character">Character.</param>
    protected virtual void OnCharacterChange(CharacterInfo character)
    {
    }
}
