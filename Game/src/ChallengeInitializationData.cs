/*
 * Derives a challenge level's settings from its level number: how many blobs to spawn, what share
 * of them must be cleared to win, and a fixed screen ratio.
 */
using UnityEngine;

public class ChallengeInitializationData
{
	private int numBlobsToSpawn;
	public int NumBlobsToSpawn { get { return numBlobsToSpawn; } }

	private float percentageToWin; // 0-1
	public float PercentageToWin { get { return percentageToWin; } } 
	/// <summary>
	/// Mathf.Round rounds halves to the nearest even number. For example, level 10 gives 25 blobs ×
	/// about 0.537 ≈ 13.4, which rounds to 13.
	/// </summary>
	public int NumBlobsToWin { get { return (int)Mathf.Round (PercentageToWin * (float)NumBlobsToSpawn); } }
	
	private float blobScreenRatio; // 0-1
	public float BlobScreenRatio { get { return blobScreenRatio; } } 

	private int levelNumber;
	public int Level { get { return levelNumber; } }

	public ChallengeInitializationData(int levelNumber)
	{
		this.levelNumber = levelNumber;

		blobScreenRatio = 0.35f;

		// Blob count grows linearly in level. Level 0 gives 6, 50 gives 103 and 100 gives 200,
		// truncated by the cast.
		numBlobsToSpawn = (int) Mathfx.Lerp( 6, 200, levelNumber / 100f);
		// The share to win follows the cube root of level/85. It is 1/3 at level 0, about 0.537 at
		// level 10 and 0.75 at level 85. Mathf.Lerp clamps, so it stays at 0.75 past 85.
		percentageToWin = Mathf.Lerp ( 1f/3f, 0.75f, Mathf.Pow ( levelNumber / 85f, 0.333333f ));
	}

	public ChallengeInitializationData NextLevelData 
	{
		get { return new ChallengeInitializationData(NextLevel); }
	}

	public int NextLevel
	{
		get { return levelNumber + 1; }
	}

	public override string ToString()
	{
		return string.Format ("Blobs to spawn: {0}, Percentage to win: {1:0.00} (Blobs = {2}), Blob screen ratio: {3:0.00}" , numBlobsToSpawn, percentageToWin, NumBlobsToWin, blobScreenRatio );
	}
}
