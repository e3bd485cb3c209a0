using UnityEngine;
using System.Collections.Generic;

public class AnimationProperties : MonoBehaviour
{
    [System.Serializable]
    public class FadeSetting
    {
        public string animation;
        public float fadeInTime = 0.3f;
    }

    public float defaultFadeInTime = 0.3f;
    public FadeSetting[] fadeSettings;

    Dictionary<string, float> baseSpeeds = new Dictionary<string, float>();

    public float GetFadeInTime(string animation)
    {
        if (fadeSettings != null)
            foreach (FadeSetting s in fadeSettings)
                if (s.animation == animation)
                    return s.fadeInTime;
        return defaultFadeInTime;
    }

    public void MultiplyAllSpeed(float factor)
    {
        foreach (AnimationState state in GetComponentInChildren<Animation>())
        {
            if (!baseSpeeds.ContainsKey(state.name))
                baseSpeeds[state.name] = state.speed;
            state.speed = baseSpeeds[state.name] * factor;
        }
    }
}
