/*
 * Adds an exiting center button, spawned before the inherited left and right ones.
 */
using UnityEngine;

[AddComponentMenu("UI/Three Button Menu Screen")]
public class ThreeButtonMenuScreen : TwoButtonMenuScreen {	
	public ButtonData centerButton;
	
	protected override void Start () {
		SpawnButton(centerButton);
		base.Start();
	}
}
