/*
 * Exposes one read-only alpha value for a fading screen.
 */
using UnityEngine;

public interface IFadingScreen
{
    float alpha { get; }
}
