/*
 * Shows a background as a blend between two cloned materials. Parametric 0 shows the zero
 * material, 1 shows the one material, and values between use a transition material whose _Blend
 * mixes both textures. Background changes are queued in the next indices, applied to whichever
 * material is hidden, then revealed by lerping the parametric; OnFullGrowth lerps to 1 and OnReset
 * lerps to 0. A negative texture index is the bitwise complement of a pair index and selects the
 * opposite texture of that pair.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LevelBackgroundTexturePair {
    public Texture zeroTexture;
    public Texture oneTexture;
}

public class LevelBackground : MonoBehaviour {
    static LevelBackground instance;

    [SerializeField] Material zeroMaterial;
    [SerializeField] Material transitionMaterial;
    [SerializeField] Material oneMaterial;
    [SerializeField] LevelBackgroundTexturePair[] texturePairArray;

    Material activeZeroMaterial;
    Material activeTransitionMaterial;
    Material activeOneMaterial;

    int zeroTextureIndex;
    int oneTextureIndex;
    int nextZeroTextureIndex;
    int nextOneTextureIndex;

    float currentParametric;

    public static LevelBackground Instance {
        get {
            return instance;
        }
    }

    void Awake() {
        instance = this;
        // Cloned so that blending and texture swaps never alter the shared material assets.
        activeZeroMaterial = Instantiate(zeroMaterial) as Material;
        activeTransitionMaterial = Instantiate(transitionMaterial) as Material;
        activeOneMaterial = Instantiate(oneMaterial) as Material;
    }

    void Start() {
        if(texturePairArray.Length == 0) {
            Debug.LogError("LevelBackground: No Texture Data");
        }
        DefaultBackground();
        GetComponent<Renderer>().material = activeZeroMaterial;
    }

    /// <summary>
    /// Duration scales with distance: 0 to 1 takes 0.5 s, and 0.4 to 1 takes 0.3 s. Callers stop
    /// all coroutines first, so two lerps never fight over currentParametric.
    /// </summary>
    IEnumerator LerpToParametric(float desiredParametric) {
        // Unity reports a destroyed component as null; these guards cover calls made through the
        // static Instance after destruction.
        if(this == null) {
            yield break;
        }

        // check for early exit
        if(Mathfx.Approx(desiredParametric, currentParametric, 0.0001f)) {
            SetParametric(desiredParametric);
            FinalizeLerp();
            yield break;
        }

        float startParametric = currentParametric;

        float totalDuration = 0.5f;
        float lerpTime = Mathf.Abs((desiredParametric - currentParametric) * totalDuration);

        // Both current textures are loaded into the transition material before it replaces the
        // renderer material, so the blend starts from what was on screen.
        activeTransitionMaterial.SetTexture("_MainTex", activeZeroMaterial.mainTexture);
        activeTransitionMaterial.SetTexture("_Texture2", activeOneMaterial.mainTexture);
        GetComponent<Renderer>().material = activeTransitionMaterial;

        float t = 0;
        while(t < 1) {
            t += Time.deltaTime / lerpTime;
            SetParametric(Mathf.Lerp(startParametric, desiredParametric, t));
            yield return null;
        }

        // Mathf.Lerp clamps t, and this final set lands exactly on the target before the lerp is
        // finalized.
        SetParametric(desiredParametric);
        FinalizeLerp();
    }

    /// <summary>
    /// Once settled, switches back to the plain material for the end that was reached and refreshes
    /// the now-hidden side with any pending index.
    /// </summary>
    void FinalizeLerp() {
        if(this == null) {
            return;
        }

        if(Mathfx.Approx(currentParametric, 1.0f, 0.0001f)) {
            GetComponent<Renderer>().material = activeOneMaterial;
            UpdateZeroTexture();
        }
        else if(Mathfx.Approx(currentParametric, 0, 0.0001f)) {
            GetComponent<Renderer>().material = activeZeroMaterial;
            UpdateOneTexture();
        }
        else {
            Debug.LogWarning("Finished lerping to a non-zero or non-one parametric background, performance penalty");
        }
    }

    void SetParametric(float parametric) {
        if(this == null) {
            return;
        }
        currentParametric = parametric;
        GetComponent<Renderer>().material.SetFloat("_Blend", parametric);
    }

    public void OnFullGrowth() {
        if(this == null) {
            return;
        }
        StopAllCoroutines();
        StartCoroutine(LerpToParametric(1.0f));
    }

    public void OnReset() {
        if(this == null) {
            return;
        }
        StopAllCoroutines();
        StartCoroutine(LerpToParametric(0.0f));
    }

    public void DefaultBackground() {
        if(this == null) {
            return;
        }
        nextZeroTextureIndex = 0;
        nextOneTextureIndex = 0;
        TryUpdateTexture();
    }

    public void NextBackground() {
        if(this == null) {
            return;
        }
        // Wraps around the pair array; an empty array makes the integer modulo throw.
        nextZeroTextureIndex = (nextZeroTextureIndex+1) % texturePairArray.Length;
        nextOneTextureIndex = (nextOneTextureIndex+1) % texturePairArray.Length;
        TryUpdateTexture();
    }

    public void JumpToBackground(int index) {
        if(this == null) {
            return;
        }
        nextZeroTextureIndex = index % texturePairArray.Length;
        nextOneTextureIndex = index % texturePairArray.Length;
        TryUpdateTexture();
    }

    void UpdateZeroTexture() {
        if(this == null) {
            return;
        }
        // Reloads only when the pending index differs, so repeated calls change nothing.
        if(zeroTextureIndex != nextZeroTextureIndex) {
            if(nextZeroTextureIndex >= 0) {
                activeZeroMaterial.mainTexture = texturePairArray[nextZeroTextureIndex].zeroTexture;
            }
            else {
                // Example: index ~2 (that is, -3) loads pair 2's one texture into the zero
                // material.
                activeZeroMaterial.mainTexture = texturePairArray[~nextZeroTextureIndex].oneTexture;
            }
            zeroTextureIndex = nextZeroTextureIndex;
            activeTransitionMaterial.SetTexture("_MainTex", activeZeroMaterial.mainTexture);
        }
    }

    void UpdateOneTexture() {
        if(this == null) {
            return;
        }
        if(oneTextureIndex != nextOneTextureIndex) {
            if(nextOneTextureIndex >= 0) {
                activeOneMaterial.mainTexture = texturePairArray[nextOneTextureIndex].oneTexture;
            }
            else {
                activeOneMaterial.mainTexture = texturePairArray[~nextOneTextureIndex].zeroTexture;
            }
            oneTextureIndex = nextOneTextureIndex;
            activeTransitionMaterial.SetTexture("_Texture2", activeOneMaterial.mainTexture);
        }
    }

    void TryUpdateTexture() {
        if(this == null) {
            return;
        }
        // At 1 the zero material is hidden, so its texture is swapped directly and revealed by the
        // next reset lerp. Between 0 and 1 nothing happens here; FinalizeLerp applies the pending
        // index when the running lerp ends.
        if(Mathfx.Approx(currentParametric, 1.0f, 0.0001f)) {
            UpdateZeroTexture();
        }
        else if(Mathfx.Approx(currentParametric, 0, 0.0001f)) {
            // At 0 the visible zero texture moves to the one material and the parametric is forced
            // to 1, so the screen does not change. The new zero texture is then loaded and OnReset
            // fades back to 0, revealing it. The complemented indices are negative, so a later
            // non-negative pending index always differs from them and forces a reload.
            currentParametric = 1.0f;
            activeOneMaterial.mainTexture = activeZeroMaterial.mainTexture;
            activeZeroMaterial.mainTexture = nextZeroTextureIndex >= 0 ? texturePairArray[nextZeroTextureIndex].zeroTexture : texturePairArray[~nextZeroTextureIndex].oneTexture;
            zeroTextureIndex = ~nextOneTextureIndex;
            oneTextureIndex = ~nextZeroTextureIndex;
            activeTransitionMaterial.SetTexture("_MainTex", activeZeroMaterial.mainTexture);
            activeTransitionMaterial.SetTexture("_Texture2", activeOneMaterial.mainTexture);
            OnReset();
        }
    }
}
