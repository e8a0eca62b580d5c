/*
 * Stores a level and calls the subclass hook each time it is set.
 */
using UnityEngine;

public abstract class ExplosionLevelChange : MonoBehaviour
{
	public int Level
	{
		get
		{
			return level;
		}

		set
		{
			level = value;
			OnLevelSet(level);
		}
	}
	protected abstract void OnLevelSet(int level);
	private int level;
}
