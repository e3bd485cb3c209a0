/*
 * Trigger that loads the tagged Dialog writer with its title, text, button and portraits, then
 * shows it, either at once or after showAfterSeconds. It also hides the tip whose text matches.
 */
using UnityEngine;
using System.Collections;

public class DialogPoint : Pickup {
    public string title;
    public string text;
    public string button;
    public Texture2D portrait;
    public Texture2D altPortrait;

    public bool alwaysShow = false;

    public float showAfterSeconds = 0f;

    override protected void Action(Player player)
    {
        if (showAfterSeconds == 0) {
            ShowDialog();
        } else {
            StartCoroutine("WaitAndShow");
        }
    }

    IEnumerator WaitAndShow() {
        // activating is set before the wait and again on every frame of it, so it stays true until
        // ShowDialog clears it.
        activating = true;
        Timer timer = new Timer(showAfterSeconds);
        while (timer) {
            activating = true;
            yield return null;
        }
        ShowDialog();
    }

    void ShowDialog() {
        DialogWriter dialog = GameObject.FindWithTag("Dialog").GetComponent<DialogWriter>();
        dialog.SetDialog(title, text, button, portrait, altPortrait, true);
        dialog.Show();
        GameSettings.HideTip(text);
        activating = false;
    }
}
