using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// Basic types for exploding a batch of blobs, which may cause a chain reacation
public class ExplodingBlobData {

	public int explosionLevel;
	/// <summary>
	/// About 1.33 seconds between chain steps.
	/// </summary>
	public float timeToExplosion = 4.0f/3.0f;
	public List<Blob> blobsToExplode = new List<Blob>();
}

[Serializable]
public class PrefabEntry : WeightedTableEntry {
	public GameObject prefab;
}

[Serializable]
public class PrefabWeightedTable : WeightedTable<PrefabEntry> {
}

[RequireComponent(typeof(AudioSource))]
public abstract class GameController : MonoBehaviour {
	// default game params global across any instance of the game
	public const float desiredScreenRatio = 3.0f / 2.0f;
	public const float desiredScreenRatioHorizontal = 3.0f;
	public const float desiredScreenRatioVertical = 2.0f;
	
	// global singleton instance
	protected static GameController instance = null;
	public static GameController Instance {
		get {
			return instance;
		}
	}

	// USED BY EVENTS NOT OTHERWISE
	public static System.Action <int> ChangeEventNumCoins;

	// blob prefabs
	public PrefabWeightedTable blobPrefabs;
	public PrefabWeightedTable holidayBlobPrefabs;
	
	// blob lifetime prefabs
	public GameObject explosionPrefab;
	public GameObject specialExplosionPrefab;
	public GameObject touchExplosionPrefab;

	// audio clips and audio source
	public AudioClip winJingleClip;

	// floating text
	public GameObject levelScoreTextPrefab;
	public GameObject levelIntroTextPrefab;

	// collision physics material
	public PhysicMaterial collisionPhysicsMaterial;

	// trail emitter
	public GameObject blobTrailerParticlePrefab;
	
	// don't allow the player to drag a blob onto the border of the play screen.  this is the area where the blob can be dragged
	private Rect playableArea;
	public Rect PlayableArea 
	{
		get {
			return playableArea;
		}
	}
	
	// visible play area, used by the level intro text and other
	private Rect screenArea;
	public Rect ScreenArea 
	{
		get {
			return screenArea;
		}
	}

	// level score text - separate from floating text you get from tapping blob for coins
	protected LevelScoreText levelScoreText
	{
		get
		{
			if (cachedLevelScoreText == null)
			{
				var go = Instantiate(levelScoreTextPrefab);
				cachedLevelScoreText = go.GetComponent(typeof(LevelScoreText)) as LevelScoreText;
			}
			return cachedLevelScoreText;
		}
	}
	private LevelScoreText cachedLevelScoreText;

	// particle trailer - expensive
	private ParticleEmitter trailEmitter;
	private ParticleAnimator trailAnimator
	{
		get
		{
			return trailEmitter.GetComponent(typeof(ParticleAnimator)) as ParticleAnimator;
		}
	}
	
	// line colliders parent
	private GameObject collisionParent;

	// blobs
	private List<Blob> blobs = new List<Blob>();
	
	// explosions
	private List<GameObject> explosions = new List<GameObject>();
	private ExplodingBlobData previousExplodingBlobs;
	private ExplodingBlobData currentExplodingBlobs;
	int PreviousExplosionLevel
	{
		get
		{
			// With no previous step, the next step becomes level 1.
			return previousExplodingBlobs == null ? 0 : previousExplodingBlobs.explosionLevel;
		}
	}

	// in-game menu
	protected InGameMenuManager theInGameMenu;
	protected bool midGameQuit;

	// Stagger the messages slightly
	private float nextValidMessageTime;


	// Creates the shared blob trail emitter and the in-game menu.
	protected virtual void Awake()
	{
		instance = this;

		if (blobTrailerParticlePrefab != null)
		{
			// One shared emitter serves every blob trail; it stays off and is fed by each blob.
			var emitter = Instantiate(blobTrailerParticlePrefab, transform.position, transform.rotation) as GameObject;
			emitter.transform.parent = transform;
			trailEmitter = emitter.GetComponent(typeof(ParticleEmitter)) as ParticleEmitter;
			trailEmitter.emit = false;
			// Kept alive while the game exists; OnDestroy re-enables autodestruct only if
			// particles are still showing.
			trailAnimator.autodestruct = false;
		}

		theInGameMenu = UIUtil.Instance.CreateInGameMenuManager();
		theInGameMenu.rightButtonData.textKey = "CONTINUE";
		theInGameMenu.rightButtonData.callback = () =>
		{
			theInGameMenu.PopOutFullPauseMenu();
			theInGameMenu.PopIn();
		};

		theInGameMenu.fullMenuKeyCodeCallback = theInGameMenu.rightButtonData.callback;
	}

	// Update is called once per frame
	void Update ()
	{
		UpdateBlobs();

		DoTick();
	}

	void OnDestroy()
	{
		TouchDisplayManager.Instance.OnLeaveGame();
		LevelBackgroundObjectManager.Instance.Reset();

		if (trailEmitter != null && trailEmitter.particleCount != 0)
		{
			// Unparented so leftover trail particles outlive this controller and clean themselves
			// up.
			trailEmitter.transform.parent = null;
			trailAnimator.autodestruct = true;
		}
	}

	/// <summary>
	/// Sizes the camera so totalDesiredBlobs blobs fill desiredBlobScreenRatio of the view, then
	/// builds the play box, spawns blobs up to that count and builds the walls.
	/// </summary>
	protected void SetupGame(int totalDesiredBlobs, float desiredBlobScreenRatio, bool lerpCameraOrtho)
	{
		// determine what the camera's ortho size should be to best fit the desired blob count and ratio
		// get the size of the blob
		
		// note that we don't need to consider rotated blobs.  blobs are typically circular and the rotation is evenly distributed.
		float blobWidth = blobPrefabs.Select(0).prefab.transform.localScale.x;
		
		// get the area of the blob.
		float blobArea = blobWidth * blobWidth;
		
		// get the desired surface area.
		float desiredSurfaceArea = blobArea * totalDesiredBlobs;
		
		// get the ratio screen area / surface area
		float desiredSurfaceRatio = desiredSurfaceArea / desiredBlobScreenRatio;
		
		// get the aspect ratio of the screen.
		float aspectRatio = Camera.main.aspect;
		
		// calc the desired ortho size given the ratio.  this gives an exact surface based on radius, but it should be good enough.
		float baseOrthoHeight = 16.0f / 9.0f;
		
		// The orthographic size is floored at 6 so few blobs never zoom the view in too far.
		float desiredCameraOrtho = Mathf.Sqrt(desiredSurfaceRatio / aspectRatio * baseOrthoHeight);
		if (desiredCameraOrtho < 6.0f)
		{
			desiredCameraOrtho = 6.0f;
		}
		// calc the screen area in world space
		
		// lockout is sized off of the aspect (often the width, unless we have a particularly narrow aspect ratio)
		float aspectOrthoHeight = desiredCameraOrtho / 2.0f;
		float aspectOrthoWidth = aspectRatio * aspectOrthoHeight;
		float lockoutAspect = aspectOrthoWidth / aspectOrthoHeight;
		
		float lockoutOrthoHeight = aspectOrthoHeight;
		float lockoutOrthoWidth = aspectOrthoWidth;
		// The lockout box is trimmed to 3:2 whatever the screen aspect, so all screens share the
		// same playfield shape.
		if (lockoutAspect < desiredScreenRatio)
		{
			// the height is bounded by desiredScreenRatio
			lockoutOrthoHeight = aspectOrthoWidth * (desiredScreenRatioVertical / desiredScreenRatioHorizontal);
		}
		else if (lockoutAspect > desiredScreenRatio)
		{
			// the width is bounded by desiredScreenRatio
			lockoutOrthoWidth = lockoutOrthoHeight * desiredScreenRatio;
		}

		// The walls come from this 3:2 box; screenArea is replaced by the wider camera view once
		// the walls are built.
		screenArea = new Rect(-lockoutOrthoWidth, -lockoutOrthoHeight, lockoutOrthoWidth * 2.0f, lockoutOrthoHeight * 2.0f);
		
		// calc the playable area.  shrink the screen area by the width of the blob
		playableArea = screenArea;
		float blobRadius = blobWidth / 2.0f;
		// The blob's radius is taken off each side so a blob centred inside playableArea stays
		// fully inside the box.
		playableArea.xMin += blobRadius;
		playableArea.yMin += blobRadius;
		playableArea.xMax -= blobRadius;
		playableArea.yMax -= blobRadius;
		
		// Spawns only the blobs still missing, so a second call tops up instead of doubling.
		SpawnBlobs(totalDesiredBlobs - blobs.Count);
		// Must run while screenArea still holds the 3:2 box, before it is overwritten with the
		// view.
		ConstructCollision();

		// calc the camera parameters
		float desiredOrthoHeight = 12.0f / 11.0f * desiredCameraOrtho / 2.0f;
		float desiredOrthoWidth = desiredOrthoHeight * aspectRatio;
		
		// set the size of the view
		screenArea = new Rect(-desiredOrthoWidth, -desiredOrthoHeight, desiredOrthoWidth * 2.0f, desiredOrthoHeight * 2.0f);

		// set camera ortho size
		if (lerpCameraOrtho)
		{
			StartCoroutine(LerpCameraOrtho(desiredOrthoHeight));
		}
		else
		{
			Camera.main.orthographicSize = desiredOrthoHeight;
		}
	}

	IEnumerator LerpCameraOrtho(float desiredCameraOrtho)
	{
		float time = 0;
		float lerpTime = 3;
		float startOrtho = Camera.main.orthographicSize;

		// Runs over 3 seconds; the final line sets the exact value, since the last step can
		// overshoot.
		while (time < lerpTime)
		{
			time += Time.deltaTime;

			Camera.main.orthographicSize = Mathfx.Sinerp(startOrtho, desiredCameraOrtho, time / lerpTime);
			yield return null;
		}
		Camera.main.orthographicSize = desiredCameraOrtho;
	}

	// ConstructCollision
	// Constructs a guardian box around the screen.
	void ConstructCollision()
	{
		// A rebuild replaces the old walls rather than adding to them.
		if (collisionParent != null)
		{
			Destroy(collisionParent);
		}

		// create parent
		collisionParent = new GameObject("Collision");
		collisionParent.transform.parent = transform;

		// calc total width and height
		var totalWidth = screenArea.xMax - screenArea.xMin;
		var totalHeight = screenArea.yMax - screenArea.yMin;

		// eliminate issues with fast-moving blobs penetrating the collider and oscillating by extending the z length
		var collisionLength = 50.0f;
		var collisionThickness = 1.0f;
		var collisionOffset = collisionThickness / 2.0f;
	
		// top
		var top = new GameObject ("Top");
		var topCollider = top.AddComponent(typeof(BoxCollider)) as BoxCollider;
		topCollider.size = new Vector3(totalWidth, collisionThickness, collisionLength);
		// The centre offset puts each wall's inner face on the box edge, so the wall sits entirely
		// outside the box.
		topCollider.center = new Vector3(0, collisionOffset, 0);
		topCollider.transform.position = new Vector3(0, totalHeight / 2.0f, 0);
		top.transform.parent = collisionParent.transform;
		if (collisionPhysicsMaterial != null)
		{
			topCollider.material = collisionPhysicsMaterial;
		}

		// bottom
		var bottom = new GameObject ("Bottom");
		var bottomCollider = bottom.AddComponent(typeof(BoxCollider)) as BoxCollider;
		bottomCollider.size = new Vector3(totalWidth, collisionThickness, collisionLength);
		bottomCollider.center = new Vector3(0, -collisionOffset, 0);
		bottomCollider.transform.position = new Vector3(0, -totalHeight / 2.0f, 0);
		bottom.transform.parent = collisionParent.transform;
		if (collisionPhysicsMaterial != null)
		{
			bottomCollider.material = collisionPhysicsMaterial;
		}

		// left
		var left = new GameObject ("Left");
		var leftCollider = left.AddComponent(typeof(BoxCollider)) as BoxCollider;
		leftCollider.size = new Vector3(collisionThickness, totalHeight, collisionLength);
		leftCollider.center = new Vector3(collisionOffset, 0, 0);
		leftCollider.transform.position = new Vector3(totalWidth / 2.0f, 0, 0);
		left.transform.parent = collisionParent.transform;
		if (collisionPhysicsMaterial != null)
		{
			leftCollider.material = collisionPhysicsMaterial;
		}

		// right
		var right = new GameObject ("Right");
		var rightCollider = right.AddComponent(typeof(BoxCollider)) as BoxCollider;
		rightCollider.size = new Vector3(collisionThickness, totalHeight, collisionLength);
		rightCollider.center = new Vector3(-collisionOffset, 0, 0);
		rightCollider.transform.position = new Vector3(-totalWidth / 2.0f, 0, 0);
		right.transform.parent = collisionParent.transform;
		if (collisionPhysicsMaterial != null)
		{
			rightCollider.material = collisionPhysicsMaterial;
		}
	}

	// SpawnBlobs
	// create and position all blobs on screen.  blobs evenly spawn over Z values from -5 to -1.  this is in addition to their spacing relative to the view.  
	// in effect, this means that there will be about 5 depth ordered "layers" of blobs.
	void SpawnBlobs(int numBlobsToSpawn)
	{
		for(int i = 0; i < numBlobsToSpawn; i++)
		{
			// Spreads blobs evenly in depth from -5 toward -1; i never reaches the count, so -1
			// itself is never used.
			float zPosition = Mathf.Lerp(-5, -1, (float)i / (float)numBlobsToSpawn);
			
			// calc a position guaranteed within the screen area.
			Vector3 spawnPosition = new Vector3(UnityEngine.Random.Range(playableArea.xMin, playableArea.xMax), UnityEngine.Random.Range(playableArea.yMin, playableArea.yMax), zPosition);

			// create and adjust blob
			GameObject prefab = null;
			
			// A non-zero SHOW_HOLIDAY_CONTENT preference switches every new blob to the holiday
			// table.
			if (PlayerPrefs.GetInt("SHOW_HOLIDAY_CONTENT",0) != 0)
			{
				prefab = holidayBlobPrefabs.SelectRandom().prefab;
			}
			else
			{
				prefab = blobPrefabs.SelectRandom().prefab;
			}
			var blobObject = (GameObject)Instantiate(prefab, spawnPosition, Quaternion.identity);
			blobObject.transform.parent = transform;
			var blob = blobObject.GetComponent(typeof(Blob)) as Blob;
			blobs.Add(blob);
		}
	}

	public void IgnoreBlobCollisionsFromBlob(Blob blob)
	{
		foreach (Blob element in blobs)
		{
			if (element == blob)
			{
				continue;
			}
			if (element.GetComponent<Collider>() != null)
			{
				Physics.IgnoreCollision(element.GetComponent<Collider>(), blob.GetComponent<Collider>());
			}
		}
	}

	protected bool AreChainReactionsFinished()
	{
		// Destroyed explosions count as null and are pruned before the check.
		explosions.RemoveAll(x => x == null);
		bool hasExplosions = (explosions.Count > 0);

		if (!hasExplosions)
		{
			foreach (var blob in blobs)
			{
				// A chain is still running while any blob is dying, even with no explosion left.
				if (blob.IsDying())
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}

	protected bool AreBlobsFinishedSpawning()
	{
		foreach (var blob in blobs)
		{
			if (!blob.IsFinishedSpawning())
			{
				return false;
			}
		}
		return true;
	}

	// returns the world space location of the mouse (this is only valid for orthographic cameras).
	protected Vector3 GetWorldMousePosition()
	{
		// get the normalized screen position.  this will be 0 to 1 for each axis.
		Vector3 normalizedPosition = (Vector3)Inputx.cursorPosition;
		normalizedPosition.x /= Screen.width;
		normalizedPosition.y /= Screen.height;

		// bring it into world space bounds.
		Vector3 worldPosition = Vector3.zero;
		// Horizontal position is mirrored, with screen left mapping to world xMax.
		worldPosition.x = Mathf.Lerp(screenArea.xMin, screenArea.xMax, 1 - normalizedPosition.x);
		worldPosition.y = Mathf.Lerp(screenArea.yMin, screenArea.yMax, normalizedPosition.y);
		
		return worldPosition;
	}

	private void PlayWinJingle()
	{
		GetComponent<AudioSource>().volume = 0.5f;
		GetComponent<AudioSource>().PlayOneShot(winJingleClip);
	}

	protected void SpawnTouchExplosionAt(Vector2 spawnPos) {
		SpawnTouchExplosionAt( spawnPos, 0.0f );
	}

	protected void SpawnTouchExplosionAt(Vector2 spawnPos, float radius )
	{
		// no exploding blobs from a touch yet, no need for attached data structures to be cleared.
		previousExplodingBlobs = null;

		// spawn explosion with level zero as the start of a possible chain reaction
		DoSpawnExplosion (touchExplosionPrefab, spawnPos, radius, 0, null);
		ExplosionClipManager.Instance.PlayClipForLevel(0, ExplosionClipType.Normal);
		DoOnExplosionsHappened();

		// No blob hit by the touch grants the zero-touch achievement.
		if (currentExplodingBlobs == null)
		{
			AchievementManager.Instance.SetAchievementZeroTouch();
		}
	}

	public void SpawnExplosionAt(Vector2 spawnPos, float radius, int explosionLevel, Blob sourceBlob) {
		GameObject prefab = explosionPrefab;
		if (ShouldSpawnSpecialExplosion())
		{
			prefab = specialExplosionPrefab;
		}
		DoSpawnExplosion(prefab, spawnPos, radius, explosionLevel, sourceBlob);
	}

	private void DoSpawnExplosion(GameObject prefab, Vector2 spawnPos, float radius, int level, Blob sourceBlob)
	{
		var explosion = (GameObject)Instantiate(prefab, spawnPos, Quaternion.identity);
		explosions.Add(explosion);
		
		var explosionBehavior = explosion.GetComponent(typeof(Explosion)) as Explosion;
		// Level must be set before the explosion's Start, which reads it; Instantiate does not run
		// Start immediately.
		explosionBehavior.Level = level;
		
		TestExplosionCollision(explosionBehavior, sourceBlob);
	}

	void TestExplosionCollision(Explosion explosion, Blob sourceBlob)
	{
		if (explosion.Level > 0)
		{
			AchievementManager.Instance.SetAchievementReactionChain(explosion.Level);
		}

		// check overlap against each blob
		foreach (var blob in blobs)
		{	// never explode an exploding blob.
			// A blob is never hit by its own explosion.
			if (blob == sourceBlob)
			{
				continue;
			}
			
			// never explode an exploding blob from the current or previous chain
			if (previousExplodingBlobs != null)
			{
				// Only the last exploded step is excluded; blobs from earlier steps are not
				// checked.
				if (previousExplodingBlobs.blobsToExplode.Contains(blob))
				{
					continue;
				}
			}
			if (blob.HitByExplosion(explosion))
			{
				// create the currentExplodingBlobs as needed
				if (currentExplodingBlobs == null)
				{
					// Every blob hit before the step fires joins one batch, one level above the
					// previous step.
					currentExplodingBlobs = new ExplodingBlobData();
					currentExplodingBlobs.explosionLevel = PreviousExplosionLevel + 1;
				}

	
				// this blob never exploded
				currentExplodingBlobs.blobsToExplode.Add(blob);
			}
		}

		// Single-blob counting applies only while the step holds exactly one blob;
		// singleChainCount grows by one per single-blob hop from the chain start.
		if ((currentExplodingBlobs != null) && (currentExplodingBlobs.blobsToExplode.Count == 1))
		{
			if (sourceBlob == null)
			{
				// this blob is the beginning of the reaction chain
				currentExplodingBlobs.blobsToExplode[0].singleChainCount = 1;
			}
			else
			{
				currentExplodingBlobs.blobsToExplode[0].singleChainCount = sourceBlob.singleChainCount+1; // this is how many blobs away from the original blob (ie not the number of blobs in the chain beginning at the future blob)
			}

			AchievementManager.Instance.SetAchievementSingleExplosionChain(currentExplodingBlobs.blobsToExplode[0].singleChainCount);
		}
	}

	void UpdateBlobs()
	{
		// Destroyed blobs are pruned before Tick, so Tick is never called on a null blob.
		blobs.RemoveAll(x => x == null);

		foreach (var blob in blobs)
		{
			blob.Tick();
		}

		UpdateBlobTrails();

		UpdateExplodingBlobs();
	}

	void UpdateExplodingBlobs()
	{
		if (currentExplodingBlobs == null)
		{
			return;
		}

		currentExplodingBlobs.timeToExplosion -= Time.deltaTime;

		if (currentExplodingBlobs.timeToExplosion <= 0.0f)
		{
			DoExplodeBlobs();
		}
	}

	protected virtual void HandleExplosionData(ExplodingBlobData explodingBlobs)
	{
	}

	void DoOnExplosionsHappened()
	{
		HandleExplosionData(previousExplodingBlobs);
	}

	void DoExplodeBlobs()
	{
		// The batch moves to previous before the blobs explode, so their new explosions build the
		// next step and skip this one.
		previousExplodingBlobs = currentExplodingBlobs;
		currentExplodingBlobs = null;

		foreach (var blob in previousExplodingBlobs.blobsToExplode)
		{
			blob.Explode(previousExplodingBlobs.explosionLevel);
			DoOnBlobKilled();
		}

		DoOnExplosionsHappened();

		// determine whether this is a win chain or a normal one
		var clipType = ExplosionClipType.Normal;
		// No blob was hit by the new explosions, so this is the last step and plays the finale
		// clip.
		if (currentExplodingBlobs == null)
		{
			clipType = ExplosionClipType.Finale;
		}

		// play the audio clip based on the number of explosions in the chain.
		ExplosionClipManager.Instance.PlayClipForLevel(PreviousExplosionLevel, clipType);
	}

	public abstract int BlobCount();
	public abstract void StartGame(int levelOverride);
	protected abstract void DoTick();
	protected abstract bool ShouldSpawnSpecialExplosion();

	// DoOnBlobKilled
	// Callback used to implement game modes.  Game modes that don't need to know when blobs are killed can simply ignore the callback.
	protected abstract void DoOnBlobKilled();

	void UpdateBlobTrails()
	{
		if (trailEmitter == null)
		{
			return;
		}

		foreach (var blob in blobs)
		{
			blob.TrailEmissionController.TickTrailEmission(trailEmitter);
		}
	}

	protected int CalcNumBlobsAlive()
	{
		var numBlobsAlive = 0;
		foreach (var blob in blobs)
		{
			if (blob.Alive)
			{
				++numBlobsAlive;
			}
		}

		return numBlobsAlive;
	}

	protected void TransitionOutBlobs()
	{
		foreach (var blob in blobs)
		{
			blob.TransitionOut();
		}
	}

	protected bool AreBlobsFinishedTransitioningOut()
	{
		blobs.RemoveAll(x => x == null);
		return blobs.Count == 0;
	}

	int messageQueueCount;
	protected bool AreMessagesComplete()
	{
		return messageQueueCount == 0;
	}

	protected void EnqueueMessagePreLocalized(string headerText, string subheaderText)
	{
		StartCoroutine(DoEnqueueMessage(headerText, subheaderText));
	}

	IEnumerator DoEnqueueMessage(string headerText, string subheaderText)
	{
		++messageQueueCount;
		float messageLength = 3.0f;
		// Messages are spaced at least 3 seconds apart; a second message queued at once waits 3
		// seconds.
		float delayBeforeMessage = Mathf.Max (0.0f, nextValidMessageTime - Time.time);
		nextValidMessageTime = Time.time + delayBeforeMessage + messageLength;
		yield return new WaitForSeconds(delayBeforeMessage);

		PlayWinJingle();
		CreateFloatingTextPreLocalized(headerText, subheaderText);
		yield return new WaitForSeconds(LevelIntroText.TotalDuration);
		// The counter falls only after the intro text ends, which is when AreMessagesComplete
		// turns true.
		--messageQueueCount;
	}

	void CreateFloatingTextPreLocalized(string header, string subheader)
	{
		var go = Instantiate( levelIntroTextPrefab );

		var introText = go.GetComponent(typeof(LevelIntroText)) as LevelIntroText;

		introText.Initialize(header, subheader);
	}
}
