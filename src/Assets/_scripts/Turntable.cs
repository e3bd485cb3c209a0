/*
 * Turntable preview of a character model. Awake records every background material that has a
 * _Color together with its original colour, and LateUpdate rewrites each one every frame from that
 * stored colour, scaled by the fade alpha. When the character changes, SwapCharacters fades the
 * current model out, replaces it with the new character's turntable prefab at the placeholder,
 * records that prefab's materials and fades them in. A character's alpha is the screen's fade
 * alpha times characterAlpha.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
class MaterialState {

    public Material material;
    public Color color;

    public MaterialState(Material m, Color c) {
        material = m;
        color = c;
    }
}

public class Turntable : CharacterDisplay {

    public Transform placeholder;

    private GameObject model;

    private List<MaterialState> bgMaterials = new List<MaterialState>();
    private List<MaterialState> characterMaterials = new List<MaterialState>();

    private float characterAlpha;

    private void Awake() {
        
        camera.enabled = false;

        const string COLOR_PROPERTY = "_Color";
        bgMaterials.Clear();
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers) {

            foreach (Material m in r.materials) {

                if (m.HasProperty(COLOR_PROPERTY)) {
                    Color orig = m.GetColor(COLOR_PROPERTY);
                    bgMaterials.Add(new MaterialState(m, orig));
                    // The faded colour is applied at once so the background does not flash at full
                    // opacity before the first LateUpdate.
                    m.SetColor(COLOR_PROPERTY, FadedColor(orig));
                }
            }
        }

        camera.enabled = true;

    }

    protected override IEnumerator Initialize() {
        FadeIn();
        yield break;
    }

    protected Color TurntableColor (Color c) {
        // Example: fade alpha 0.5 and characterAlpha 0.8 turn an opaque colour's alpha into 0.4.
        c.a *= guiAlpha * characterAlpha;
        return c;
    }

    private void LateUpdate() {

        const string COLOR_PROPERTY = "_Color";
        // Always computed from the stored original colour, never from the material's current one,
        // so repeated fading does not compound.
        foreach (MaterialState state in bgMaterials) {
            state.material.SetColor(COLOR_PROPERTY, FadedColor(state.color));
        }

        foreach (MaterialState state in characterMaterials) {
            state.material.SetColor(COLOR_PROPERTY, TurntableColor(state.color));
        }
    }

    protected override void OnCharacterChange(CharacterInfo newCharacter) {
        // Restarting by name aborts any swap in progress; the new swap fades out from whatever
        // characterAlpha had been reached.
        StopCoroutine("SwapCharacters");
        StartCoroutine("SwapCharacters", newCharacter);
    }

    private IEnumerator SwapCharacters(CharacterInfo newCharacter) {

        float start = characterAlpha;
        Timer t1 = new Timer(fadeDuration);
        while (t1) {
            characterAlpha = Mathf.Lerp(start, 0f, t1.progress);
            yield return null;
        }

        characterAlpha = 0f;

        if (model != null) {
            Destroy(model);
        }

        // Without a placeholder, the model spawns at the origin with no rotation.
        Vector3 pos = (placeholder == null) ? Vector3.zero : placeholder.position;
        Quaternion rot = (placeholder == null) ? Quaternion.identity : placeholder.rotation;
        model = (GameObject)Instantiate(newCharacter.turntablePrefab, pos, rot);

        characterMaterials.Clear();
        const string COLOR_PROPERTY = "_Color";
        Renderer[] renderers = model.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers) {
            foreach (Material m in r.materials) {

                if (m.HasProperty(COLOR_PROPERTY)) {
                    Color c = m.GetColor(COLOR_PROPERTY);
                    characterMaterials.Add(new MaterialState(m, c));
                    // Alpha is zeroed at once so the new model stays invisible until LateUpdate
                    // applies the fade-in.
                    c.a = 0f;
                    m.SetColor(COLOR_PROPERTY, c);
                }
            }
        }

        Timer t2 = new Timer(fadeDuration);
        while (t2) {
            characterAlpha = Mathf.Lerp(0f, 1f, t2.progress);
            yield return null;
        }

        characterAlpha = 1f;
    }

}
