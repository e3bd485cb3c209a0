/*
 * Hides dialog tips at scene start and lets the O key bring them all back. Every object tagged
 * DialogPoint is kept in the list even when it is hidden, so that the key can unhide the tips in
 * GameSettings and reactivate the objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogManager : MonoBehaviour {
    private List<DialogPoint> dialogs;

    // Use this for initialization
    void Start() {
        dialogs = new List<DialogPoint>();
        var dialogPoints = GameObject.FindGameObjectsWithTag("DialogPoint");
        foreach(GameObject dialog in dialogPoints) {
            DialogPoint d = dialog.GetComponent<DialogPoint>();
            // A point is hidden when GameSettings says its tip should not show, unless it is
            // marked alwaysShow.
            if(!GameSettings.ShouldShowTip(d.text) && !d.alwaysShow) {
                d.gameObject.active = false;
            }

            dialogs.Add(d);
        }
    }

    // Update is called once per frame
    void Update() {
        if(Input.GetKeyDown(KeyCode.O)) {
            foreach(DialogPoint dialog in dialogs) {
                GameSettings.UnhideTip(dialog.text);
                // Unity reports destroyed objects as null, so points removed since Start are
                // skipped.
                if(dialog.gameObject != null)
                    dialog.gameObject.active = true;
            }
        }
    }
}
