using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class TextMeshLocalization
{
	public Text spriteText;
	public string localizedKey;
}
public class LocalizeTextMeshes : MonoBehaviour {
	public TextMeshLocalization[] textMeshesToLocalize;
	
	/// <summary>
	/// Applies each key's translation once, then removes this component.
	/// </summary>
	void Start() {
		foreach(TextMeshLocalization it in textMeshesToLocalize)
		{
			it.spriteText.text = Localization.String(it.localizedKey);
		}
        Destroy(this);       //don't need to do this anymore, and I don't want it to run in editor;
	}
}
