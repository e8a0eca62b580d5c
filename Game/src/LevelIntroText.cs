/*
 * Sets the header and subheader text, scales the object linearly to 1.2 over TotalDuration, and
 * destroys it three seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelIntroText : MonoBehaviour {
    
    public Text headerSpriteText;
	public Text subheaderSpriteText;

    public static float TotalDuration = 3.0f;
    public static float FadeTime = 0.25f;

    public void Initialize(string headerText, string subheaderText) {
        float scale = 1.2f;

        headerSpriteText.text = headerText;
        subheaderSpriteText.text = subheaderText;

        iTween.scaleTo(gameObject, TotalDuration, null, new Vector3(scale, scale, scale), iTween.EasingType.linear);

        // The destroy delay is a fixed three seconds, independent of TotalDuration.
        Destroy(gameObject, 3.0f);
    }
}
