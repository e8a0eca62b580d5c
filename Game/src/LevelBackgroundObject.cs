/*
 * Forwards a growth parametric to its own AnimatedSprite and to every LevelBackgroundObjectChild
 * found in its hierarchy at Start, with the sprite starting at 0.
 */
using UnityEngine;

[RequireComponent(typeof(AnimatedSprite))]
public class LevelBackgroundObject : MonoBehaviour {
    LevelBackgroundObjectChild[] childObjects;
	
    /// <summary>
    /// Looked up on every access instead of being cached.
    /// </summary>
    AnimatedSprite sprite {
        get {
            return GetComponent(typeof(AnimatedSprite)) as AnimatedSprite;
        }
    }
	
	void Start () {
        sprite.CurrentMode = AnimatedSprite.Mode.AnimateToParametric;
        sprite.AnimateToParametric(0.0f);

        Component[] compArray = GetComponentsInChildren(typeof(LevelBackgroundObjectChild));
        childObjects = new LevelBackgroundObjectChild[compArray.Length];

        for(int i = 0; i < compArray.Length; i++) {
            childObjects[i] = compArray[i] as  LevelBackgroundObjectChild;
        }
    }

    /// <summary>
    /// Requires Start to have run, since childObjects is filled there; the children clamp t
    /// themselves.
    /// </summary>
    public void AnimateToParametric(float t) {
        if(this == null) {
            return;
        }
        sprite.AnimateToParametric(t);
        foreach(LevelBackgroundObjectChild child in childObjects) {
            child.AnimateToParametric(t);
        }
    }
}
