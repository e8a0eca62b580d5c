using UnityEngine;



/// <summary>
/// A text object made up of four text objects, one black, missing the bottom right corner, rendered behind one blue, missing the top right corner, rendered behind one yellow.
/// </summary>
[AddComponentMenu("UI/Drop Shadowed Text Mesh")]
[RequireComponent(typeof(TextMesh))]
public class DropShadowedTextMesh : MonoBehaviour
{
	/// <summary>
	/// Null until Start has measured the renderer. Text set before then is only stored and applied
	/// in Start.
	/// </summary>
	private float? startWidth;										// How wide this element starts
	private string desiredString;									// The string we're trying to display once it is created
	
	/// <summary>
	/// Gets the top text mesh.
	/// </summary>
	/// <value>The text mesh.</value>
	private TextMesh textMesh                              { get { return GetComponent(typeof(TextMesh)) as TextMesh; } }
	
	// ------------------- MonoBehaviour methods --------------------
	
	void Start()
	{
		// Store the width so we can scale differently-sized stuff relative to one another
		startWidth = GetComponent<Renderer>().bounds.size.x;
		
		// If the string to set hasn't yet been given, don't update the text
		if (desiredString != null) {
			SetTextAndRescale();
		}
	}
	
	// -------------------- Public -----------------------
	
	/// <summary>
	/// Sets the text.
	/// </summary>
	public string Text
	{
		set {
			desiredString = value;
			if (startWidth != null) {
				SetTextAndRescale();
			}
		}
	}

	public void FadeIn(float time)
	{
		iTween.fadeFrom(gameObject, time, null, 0.0f, null, null, null, null, false);
		
		// Each child is set to alpha 0 right away, then faded in over the second half of the time,
		// so the children appear after the parent has started fading in.
		foreach (Transform transformToModify in transform)
		{
			Color origColor = transformToModify.gameObject.GetComponent<Renderer>().material.color;
			origColor.a = 0f;
			transformToModify.gameObject.GetComponent<Renderer>().material.color = origColor;
			iTween.fadeTo(transformToModify.gameObject, time/2, time/2, 1);
		}
	}
	
	public void FadeOut(float time, float delay)
	{
		iTween.fadeTo(gameObject, time, delay, 0.0f, null, null, null, null, iTween.LoopType.none, false);
		
		foreach (Transform transformToModify in transform)
		{
			// The children fade out in half the parent's time with the same delay, so they are
			// gone before the parent.
			iTween.fadeTo(transformToModify.gameObject, time/2, delay, 0);
		}
	}
	
	// ---------------- Private --------------------------
	
	/// <summary>
	/// Sets the text.
	/// </summary>
	private void SetTextAndRescale()
	{
		// Do a check to make sure that we can set the text right now
		if (startWidth == null) {
			Debug.LogError("Can't SetTextAndRescale until startWidth has been set", this);
			return;
		}
		
		// Push the text to all children and then set the transform so that the font fits
		textMesh.text = desiredString;
		
		foreach (TextMesh curChildTextMesh in GetComponentsInChildren(typeof(TextMesh))) {
			curChildTextMesh.text = desiredString;
		}
		
		float newWidth = GetComponent<Renderer>().bounds.size.x;
		// Only ever shrinks along x to fit the starting width. For example, a start width of 2 and
		// a new width of 4 halves scale.x. The shrink is never undone for shorter text, and it
		// compounds, because the width is measured with the current scale applied.
		if (newWidth > startWidth.Value) {
			float percentageNecessary = startWidth.Value / newWidth;
			Vector3 olderScale = transform.localScale;
			olderScale.x *= percentageNecessary;
			transform.localScale = olderScale;
		}
	}
}
