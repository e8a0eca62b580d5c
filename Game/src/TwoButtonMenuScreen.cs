/*
 * Two-button screen: callers fill leftButton, rightButton and the header keys after creating it.
 * Start then spawns both as exiting buttons and writes the header texts.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Two Button Menu Screen")]
public class TwoButtonMenuScreen : MenuScreen {
	
	public ButtonData leftButton;
	public ButtonData rightButton;
	
	public Text headerSpriteText;
	public Text subHeaderSpriteText;
	
	string headerText;
	string subHeaderText;
	
	public string HeaderTextKey
	{ 
		protected get{ return headerText; }
		// Keys are localized on assignment; the PreLocalized setters store text as given.
		set         { headerText = Localization.String(value); }
	}
	
	public string SubHeaderTextKey
	{
		protected get{ return subHeaderText; }
		set 		{ subHeaderText = Localization.String(value); }
	}

	public string HeaderTextPreLocalized
	{
		set{ headerText = value; }
	}
	
	public string SubHeaderTextPreLocalized
	{
		set{ subHeaderText = value; }
	}
	
	protected override void Start () 
	{
		SpawnButton(leftButton);
		SpawnButton(rightButton);
		
		SetSpriteText(headerSpriteText, headerText);
		SetSpriteText(subHeaderSpriteText, subHeaderText);
	}
	
	protected void SetSpriteText(Text spriteText, string text)
	{
		// Null or empty text leaves the field's existing content, so an unset header keeps the
		// prefab's text.
		if(text!= null && text.Length > 0)
		{
			try
			{
				spriteText.text    = text;
			}
			catch
			{
				Debug.Log("SetSpriteText failed");
			}
		}
	}
}
