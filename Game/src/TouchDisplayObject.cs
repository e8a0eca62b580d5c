using UnityEngine;

/// <summary>
/// This is a game object that represents a touch in ScoreAttack.  These objects simply animate
/// to and from visibility and they communicate with the TouchDisplayManager to sync up their growth.
/// </summary>
[RequireComponent(typeof(AnimatedSprite))]
public class TouchDisplayObject : MonoBehaviour {

	public Material growMaterial;
	public Material oneMaterial;

	private State currentState = State.NotGrown;
	private Vector3 startScale;

	private AnimatedSprite cachedSprite;

	// --------------------------  Private members -------------------------------

	/// <summary>
	/// I may turn this into an FSM if it gets more complicated.
	/// </summary>
	private enum State {
		NotGrown,
		FullyGrown,
	}

	/// <summary>
	/// Setter only. Setting the same state again is ignored, so a repeated SetGrown call never
	/// restarts the animation or spawns another particle burst.
	/// </summary>
	private State CurrentState {     
		set {
			
			// don't do anything except stop if we are already in this state
			if (value == currentState) { return; }
			
			// Otherwise, update our state
			currentState = value;
			
			OnStateChanged();
		}
	}

	/// <summary>
	/// React to the current state
	/// </summary>
	private void OnStateChanged() {
		// Unity's overloaded null check: this is true once the component has been destroyed, which
		// lets late calls, such as those from OnDestroy, fall through harmlessly.
		if (this == null) { return; }

		switch (currentState) {
			case State.NotGrown:
				// The screen is gone so animate back to the start
				sprite.CurrentMode = AnimatedSprite.Mode.AnimateToParametric;
				sprite.ChangeMaterial(growMaterial);
				sprite.AnimateToParametric(0);
				break;
			case State.FullyGrown:
				// Grow the object, then loop its animation once grown
				TouchDisplayManager.Instance.OnGrowth(this);
				sprite.CurrentMode = AnimatedSprite.Mode.AnimateToParametric;
				sprite.ChangeMaterial(growMaterial);
				// The grow material is used only while animating. Once the animation is fully
				// grown, it switches to the looping material from a random frame, so several
				// indicators don't animate in lockstep.
				sprite.AnimateToParametric(1, () => {
					sprite.CurrentMode = AnimatedSprite.Mode.Automatic;
					sprite.Looping = true;
					sprite.Paused = false;
					sprite.ChangeMaterial(oneMaterial);
					sprite.SetRandomFrame();
				});
				break;
		}
	}


	private AnimatedSprite sprite {
		get {
			Util.GetComponentIfNull(this, ref cachedSprite);
			return cachedSprite;
		}
	}
	
	// ------------------- MonoBehaviour methods --------------------

	void Start() {
		// The scale must be captured before it is zeroed, because SetVisible tweens back to this
		// value.
		startScale = transform.localScale;
		
		// Applies the initial NotGrown look. The setter can't be used for this, because it ignores
		// a state equal to the current one.
		OnStateChanged();

		transform.localScale = Vector3.zero;
	}

	// -------------------- Public -----------------------------

	public void SetVisible(bool visible) {
		if (this == null) { return; }
		// Stops any running scale tween first, so that a show and a hide issued close together
		// don't fight each other.
		iTween.stopType(gameObject, iTween.FunctionType.scale);
		iTween.scaleTo(gameObject, 0.5f, null, visible ? startScale : Vector3.zero);
	}
			   
	public void SetGrown(bool grown) {
		if (this == null) { return; }
		
		CurrentState = grown ? State.FullyGrown : State.NotGrown;
	}
}
