using UnityEngine;

/// <summary>
/// Singleton holding the indicators for the current mode. Awake overwrites the static instance, so
/// the last one awoken wins.
/// </summary>
public class TouchDisplayManager : MonoBehaviour {

	public TouchDisplayObject[] touchDisplayObjectsScoreAttack;     // These objects will show up all next to each other on one line
	public TouchDisplayObject touchDisplayObjectChallenge;          // This object is singular because there's only one screen in challenge mode
	public GameObject growParticlePrefab;                           // The particle effect to play when one of the screens grows

	private TouchDisplayObject[] currentObjects;

	private static TouchDisplayManager instance;

	// -------------------------------------------------------------------------

	/// <summary>
	/// Gets the <see cref="TouchDisplayManager"/> instance.
	/// </summary>
	/// <value>The instance.</value>
	public static TouchDisplayManager Instance   { get { return instance; } }



	// --------------------- MonoBehaviour methods -----------------------------

	void OnDestroy()                                                        { OnLeaveGame(); }

	void Awake()                                                            { instance = this; }

	// ---------------------- Public ------------------------------

	public void OnEnterGameScoreAttack()                                    { currentObjects = touchDisplayObjectsScoreAttack; OnEnterGame(); }
	/// <summary>
	/// Challenge mode wraps its single object in a one-element array so the shared loops handle
	/// both modes alike.
	/// </summary>
	public void OnEnterGameChallenge()                                      { currentObjects = new TouchDisplayObject[] {touchDisplayObjectChallenge}; OnEnterGame(); }
	    
    private void OnEnterGame()                                              { SetObjectsVisible(true); }

	/// <summary>
	/// Shrinks every current indicator back to not grown, then scales them all to zero. It does
	/// nothing before either OnEnter call has set currentObjects.
	/// </summary>
	public void OnLeaveGame() {
		
		// IF no objects, exit out
		if (currentObjects == null) { return; }
		
		foreach (TouchDisplayObject curObject in currentObjects) {
			curObject.SetGrown(false);
		}
		
		SetObjectsVisible(false);
	}

	private void SetObjectsVisible(bool visible) {
	    foreach (TouchDisplayObject curObject in currentObjects) {
	        curObject.SetVisible(visible);
	    }
	}

	/// <summary>
	/// Shows the given number of touches as grown
	/// </summary>
	public void SetNumTouchesLeft(int numTouches)
	{
		// Counts touches down across the objects in order, so the first numTouches are grown and
		// the rest are not. For example, 2 touches over 4 objects gives grown, grown, not, not.
		// Zero or negative shrinks them all, and a count above the array length grows them all.
		foreach (TouchDisplayObject curObject in currentObjects) {
			
			// Update the current object
			curObject.SetGrown(numTouches > 0);

			// Go to the next object
			numTouches--;
		}
	}
	

	/// <summary>
	/// Spawns the burst one unit in front of the object. The spawned particle object is never
	/// destroyed here.
	/// </summary>
	public void OnGrowth(TouchDisplayObject sourceObject) {
		GameObject particleObject = Instantiate(growParticlePrefab, sourceObject.transform.position + sourceObject.transform.forward, sourceObject.transform.rotation) as GameObject;

        // set the particle effect to only display on the UI camera
        Util.SetLayerRecursively(particleObject, 9);
	}
}
