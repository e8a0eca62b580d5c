/*
 * Animates one decoration's scale and colour toward a target parametric, interpolating minScale to
 * maxScale and startColor to endColor. Each new target restarts a coroutine that takes two seconds
 * per full unit of change.
 */
using UnityEngine;
using System.Collections;

public class LevelBackgroundObjectChild : MonoBehaviour {
    float currentParametric;
    float desiredParametric;

    public Vector3 minScale = new Vector3(0.75f, 0.75f, 0.75f);
    public Vector3 maxScale = new Vector3(1.5f, 1.5f, 1.5f);

    public Color startColor = Color.white;
    public Color endColor = Color.green;

	// Use this for initialization
	void Start () {
        // Applies currentParametric before any animation, so the object begins at minScale and
        // startColor by default.
        SetParametric(currentParametric);
    }

    public void AnimateToParametric(float t) {
        if(this == null) {
            return;
        }
        // Clamping makes staggered values from the manager, such as 1.4 or -0.6, saturate at 1 or
        // 0.
        t = Mathf.Clamp01(t);

        if(Mathfx.Approx(t, desiredParametric, 1e-05f)) {
            return;
        }

        desiredParametric = t;
        // Started and stopped by name, which lets StopCoroutine cancel the running animation; the
        // new one starts from the current value.
        StopCoroutine("AnimateToDesiredParametric");
        StartCoroutine("AnimateToDesiredParametric");
    }

    IEnumerator AnimateToDesiredParametric() {
        if(this == null) {
            yield break;
        }

        const float totalGrowTime = 2.0f;
        // Example: going from 0.25 to 1 takes 1.5 s. A zero length skips the loop, and the final
        // set applies the target directly.
        float lerpTime = Mathf.Abs((desiredParametric - currentParametric) * totalGrowTime);

        float startParametric = currentParametric;
        float currentTime = 0.0f;
        while(currentTime < lerpTime) {
            currentTime += Time.deltaTime;
            currentParametric = Mathf.Lerp(startParametric, desiredParametric, currentTime / lerpTime);
            SetParametric(currentParametric);
            yield return null;
        }
        currentParametric = desiredParametric;
        SetParametric(currentParametric);
    }

    void SetParametric(float t) {
        if(this == null) {
            return;
        }
        transform.localScale = Vector3.Lerp(minScale, maxScale, t);
        GetComponent<Renderer>().material.color = Color.Lerp(startColor, endColor, t);
    }
}
