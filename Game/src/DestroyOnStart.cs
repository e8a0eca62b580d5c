using UnityEngine;

/// <summary>
/// Removes its GameObject on its first frame.
/// </summary>
public class DestroyOnStart : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Destroy(gameObject);
	}
}
