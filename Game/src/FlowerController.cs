/*
 * Animates the sprite automatically with the given material and moves it by velocity each frame.
 * It destroys the object after killTime seconds.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AnimatedSprite))]
public class FlowerController : MonoBehaviour {
	public Material material;
	// everything is 2d so velocity doesn't need a z component...
	public Vector3 velocity;
	public float killTime = 1.0f;

	void Start () {
		AnimatedSprite sprite = GetComponent<AnimatedSprite>();
		sprite.CurrentMode = AnimatedSprite.Mode.Automatic;
		sprite.ChangeMaterial(material);

		// A negative killTime keeps the object alive. Zero still destroys it after a zero-length
		// wait.
		if(killTime >= 0){
			StartCoroutine(KillTimer ());
		}
	}
	
	void Update () {
		transform.position = transform.position + velocity * Time.deltaTime;
	}

	IEnumerator KillTimer(){
		yield return new WaitForSeconds(killTime);
		Destroy(gameObject);
	}
}
