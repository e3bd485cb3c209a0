/*
 * Holds the monitor's resolution list, a windowed resolution (either passed in or the current
 * screen size), and the last entry of Screen.resolutions as the native resolution. An empty list
 * makes either constructor throw.
 */
using UnityEngine;

public class Resolutions {
    public Resolution windowedResolution;
    public Resolution[] monitorResolutions;
    public Resolution nativeResolution;

    public Resolutions(Resolution defaultResolution) {
        monitorResolutions = Screen.resolutions;
        windowedResolution = defaultResolution;
        nativeResolution = monitorResolutions[monitorResolutions.Length - 1];
    }

    public Resolutions() {
        monitorResolutions = Screen.resolutions;
        windowedResolution = new Resolution();
        windowedResolution.width = Screen.width;
        windowedResolution.height = Screen.height;
        nativeResolution = monitorResolutions[monitorResolutions.Length - 1];
    }
}
