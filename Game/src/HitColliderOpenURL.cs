/*
 * Opens url through Application.OpenURL when its HitCollider is selected.
 */
using UnityEngine;

[AddComponentMenu("UI/Hit Collider Open URL")]
public class HitColliderOpenURL : HitColliderBehavior {
	public string url = "http://www.studio.example";
	
	public override void OnSelected()
	{
		Application.OpenURL(url);	
	}
}
