/*
 * Four-slot menu built by callers: Start only writes the header texts, so each button appears only
 * when one of the Spawn methods is called. isExiting chooses whether a press first plays the
 * screen's exit animation and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Four Button Menu Screen")]
public class FourButtonMenuScreen : TwoButtonMenuScreen {	
	public ButtonData upperLeftButton;
	public ButtonData upperRightButton;	
	public Transform toggleTransform;
	
	protected override void Start () {
		SetSpriteText(headerSpriteText, 	HeaderTextKey);
		SetSpriteText(subHeaderSpriteText, 	SubHeaderTextKey);
	}
	
	/// <summary>
	/// The ButtonData must be filled before these calls, since spawning reads its transform, key
	/// and callback at once.
	/// </summary>
	public void SpawnLeftButton(bool isExiting)
	{
		if(isExiting)
		{
			SpawnButton(leftButton);
		}
		else
		{
			SpawnButtonNonExiting(leftButton);
		}
	}
	
	public void SpawnRightButton(bool isExiting)
	{
		if(isExiting)
		{
			SpawnButton(rightButton);
		}
		else
		{
			SpawnButtonNonExiting(rightButton);
		}
		
	}
	
	public void SpawnUpperLeftButton(bool isExiting)
	{
		if(isExiting)
		{
			SpawnButton(upperLeftButton);
		}
		else
		{
			SpawnButtonNonExiting(upperLeftButton);
		}
	}
	
	public void SpawnUpperRightButton(bool isExiting)
	{
		if(isExiting)
		{
			SpawnButton(upperRightButton);
		}
		else
		{
			SpawnButtonNonExiting(upperRightButton);
		}
	}
}
