/*
 * Widens the object once at startup: its local x scale is multiplied by the screen's aspect ratio,
 * inverted when below 1, divided by nativeAspectRatio.
 */
using UnityEngine;

public class StretchToAspectRatio : MonoBehaviour
{
    public float nativeAspectRatio = 1.33333f;  /* 1024px by 768px */

	private void Awake()
    {
        // Scale UV
        float ratio = (float)Screen.width / (float)Screen.height;
        if (ratio < 1.0f) ratio = 1f / ratio;

        float uvScale = ratio / nativeAspectRatio;
        
        Vector3 scale = transform.localScale;
        scale.x *= uvScale;
        transform.localScale = scale;
	}
}
