/*
 * Exposes OnEnable and OnDisable as public methods, the names Unity uses.
 */
using UnityEngine;

public interface EnableCallbacks
{
    void OnEnable();
    void OnDisable();
}
