/*
 * Runs one blob through four states (spawning, idle, dying, transitioning out) with a
 * StateMachine. On entry to a state it swaps in a new renderable child, and it polls that child's
 * IsStateFinished to know when to move on. The blob has no Update method here, so something
 * outside must call Tick each frame; Tick advances the renderable first and then the state
 * machine. While idle, the blob wanders inside the playable area. An explosion gives it a
 * Rigidbody and pushes it, and the first explosion that finds it idle kills it and records its
 * chain level. A particle child object is created in Awake, handed to each new renderable, and
 * detached on disable or when the death explosion is spawned.
 */
using UnityEngine;


[AddComponentMenu("Blob/Blob")]
public class Blob : MonoBehaviour {
	
	public GameObject spawningRenderablePrefab;
	public GameObject idleRenderablePrefab;
	public GameObject dyingRenderablePrefab;
	public GameObject exitRenderablePrefab;
	public GameObject childObjectPrefab;
	
	public float speed = 0.5f;
	public float radius = 0.5f;
	
	public float rigidbodyMass = 1f;
	public float rigidbodyDrag = 1f;
	public float rigidbodyAngularDrag = 1f;
	
	private BlobStateBehaviour currentStateBehaviour;
	private GameObject childObject;
	
	private bool isAlive = true;
	
	private Vector3 velocity;
	/// <summary>
	/// Storing a velocity also recomputes desiredRotation by adding 90 degrees to the heading's
	/// angle from +x. For example, (1,0) gives 0 + 90 = 90 degrees about z. UpdateIdleMovement only
	/// eases toward that rotation. Writing the velocity field directly skips this step.
	/// </summary>
	Vector3 Velocity {
		get {
			return velocity;
		}
		
		set {
			velocity = value;
			
			// Angle is from +x, we want it from +y
			float angle = Mathf.Atan2(velocity.y, velocity.x);
			float degrees = angle * Mathf.Rad2Deg;
			degrees += 90;
			desiredRotation = Quaternion.Euler(0, 0, degrees);
		}
	}
	
	/// <summary>
	/// Hides Component.transform and caches the GetComponent lookup after its first use.
	/// </summary>
	public new Transform transform {
		get {
			if (cachedTransform == null) {
				cachedTransform = GetComponent(typeof(Transform)) as Transform;
			}
			
			return cachedTransform;
		}
	}
	
	/// <summary>
	/// Returns null until the first state entry has created a renderable.
	/// BlobTrailEmissionController checks for this null.
	/// </summary>
	public Transform renderableTransform {
		get {
			if (currentStateBehaviour == null) return null;
			
			return currentStateBehaviour.transform;
		}
	}
	
	Quaternion desiredRotation;
	Transform cachedTransform;
	
	BlobTrailEmissionController trailEmissionController;
	public BlobTrailEmissionController TrailEmissionController {
		get {
			Util.GetComponentIfNull(this, ref trailEmissionController);
			return trailEmissionController;
		}
	}
	
	
	/// <summary>
	/// Latches on the first killing hit, so any later explosion only pushes the blob.
	/// </summary>
	bool hitByExplosion = false;
	
	public int singleChainCount = 0;
	
	enum Event {
		Spawn, 
		FinishedSpawning, 
		Die, 
		TransitionOut, 
	}
	
	enum State {
		Spawning, 
		Idle, 
		Dying, 
		TransitioningOut, 
	}
	
	StateMachine<State, Event> stateMachine = new StateMachine<State, Event>();
	
	public bool Alive {
		get { return isAlive; }
	}
	
	public int ExplosionLevel {
		get { return explosionLevel; }
	}
	/// <summary>
	/// Stays -1 until a killing hit sets it to that explosion's Level + 1.
	/// </summary>
	int explosionLevel = -1;
	
	void Awake()
	{
		//spawn child object
		if (childObjectPrefab != null)
		{
			// The child is placed 10 units lower in z than the blob and is not parented here. The
			// ChildObject setter on each renderable parents it later. With no prefab, childObject
			// stays null and renderables receive null.
			Vector3 childObjectSpawnPosition = transform.position;
			childObjectSpawnPosition.z -= 10.0f;
			childObject = Instantiate(childObjectPrefab, childObjectSpawnPosition, Quaternion.identity) as GameObject;
		}
		
		// Registers each state with its Entry and Update methods; the third argument is always
		// null.
		stateMachine.SetupState(State.Spawning, EntrySpawning, null, UpdateSpawning);
		stateMachine.SetupState(State.Idle, EntryIdle, null, UpdateIdle);
		stateMachine.SetupState(State.Dying, EntryDying, null, UpdateDying);
		stateMachine.SetupState(State.TransitioningOut, EntryTransitioningOut, null, UpdateTransitioningOut);
		
		// Spawn has no source state. FinishedSpawning is allowed only from Spawning, and Die and
		// TransitionOut only from Idle.
		stateMachine.SetupEvent(Event.Spawn, null, State.Spawning, null);
		stateMachine.SetupEvent(Event.FinishedSpawning, State.Spawning, State.Idle, null);
		stateMachine.SetupEvent(Event.Die, State.Idle, State.Dying, null);
		stateMachine.SetupEvent(Event.TransitionOut, State.Idle, State.TransitioningOut, null);
	}
	
	// Use this for initialization
	void Start () {
		// Entering Spawning here instantiates the spawning renderable.
		stateMachine.Event(Event.Spawn);
	}
	
	
	public void Tick(){
		// The renderable ticks before the state machine updates, so the Update methods see
		// IsStateFinished for this frame.
		if (currentStateBehaviour != null) currentStateBehaviour.Tick();
		
		stateMachine.Update();
	}
	
	void OnDisable()
	{
		DetachChild();
	}
	
	void DetachChild()
	{
		// Clearing childObject makes a repeat call do nothing, for example OnDisable after
		// OnDeathExplosionSpawned. The child must carry a BlobChildObject component.
		if (childObject != null) {
			BlobChildObject bChildObject = childObject.GetComponent(typeof(BlobChildObject)) as BlobChildObject;
			bChildObject.Detach();
			childObject = null;
		}
	}
	
	public bool IsFinishedSpawning(){
		// Returns false before the Spawn event has set any state.
		return stateMachine.CurrentState.HasValue && stateMachine.CurrentState.Value != State.Spawning;
	}
	
	public bool IsDying(){
		return stateMachine.CurrentState.HasValue && stateMachine.CurrentState.Value == State.Dying;
	}
	
	void SetCurrentRenderablePrefab(GameObject prefab)
	{
		// The old renderable is kept so it can be removed only after the new one is in place.
		BlobStateBehaviour previousBehaviour = currentStateBehaviour;
		
		// The prefab is created at the blob's pose and parented to it. It must contain a
		// BlobStateBehaviour. Blob and ChildObject are assigned before that component's Start
		// runs.
		GameObject gObj = Instantiate(prefab, transform.position, transform.rotation) as GameObject;
		gObj.transform.parent = transform;
		currentStateBehaviour = gObj.GetComponent(typeof(BlobStateBehaviour)) as BlobStateBehaviour;
		// This moves the particle child under the new renderable, so it is no longer under the old
		// one when that one is handed to Util.DestroyGameObject.
		currentStateBehaviour.ChildObject = childObject;
		currentStateBehaviour.Blob = this;
		
		if (previousBehaviour != null) {
			Util.DestroyGameObject(previousBehaviour.gameObject);
		}
	}
	
	void SetNewRandomVelocity(){
		Velocity = GetRandomVelocity();
	}
	
	Vector3 GetRandomVelocity(){
		// Picks a uniform heading in the xy plane with length equal to speed. For example, angle
		// π/2 with speed 0.5 gives (0, 0.5, 0).
		float randomAngle = Random.Range(0, 2 * Mathf.PI);
		Vector3 newVelocity = new Vector3( Mathf.Cos (randomAngle), Mathf.Sin(randomAngle), 0 );
		newVelocity *= speed;
		return newVelocity;
	}
	
	void DestroySelf(){
		Util.DestroyGameObject(gameObject);
	}
	
	void EntrySpawning()
	{
		SetCurrentRenderablePrefab(spawningRenderablePrefab);
	}
	
	void UpdateSpawning(){
		// Waits until the spawning renderable reports it has finished.
		if (currentStateBehaviour.IsStateFinished()) {
			stateMachine.Event(Event.FinishedSpawning);
		}
	}
	
	void EntryIdle()
	{
		SetCurrentRenderablePrefab(idleRenderablePrefab);
		// Each entry into Idle starts with a fresh random heading.
		SetNewRandomVelocity();
	}
	
	void UpdateIdle(){
		UpdateIdleMovement();
		
		// The countdown runs only while idle. If TransitionOut was called during spawning, the
		// delay starts counting once the blob reaches Idle.
		if (shouldTransitionOut) {
			transitionOutDelay -= Time.deltaTime;
			if (transitionOutDelay <= 0) {
				stateMachine.Event(Event.TransitionOut);
			}
		}
	}
	
	float timeThisVelocity = 0;
	void UpdateIdleMovement(){
		// The blob is moved through its transform while idle, not through physics.
		Vector3 newPosition = transform.position + velocity * Time.deltaTime;
		// If this frame's step would leave PlayableArea, the blob stays put and picks a new random
		// heading. It can take several frames to find one that stays inside.
		if (GameController.Instance.PlayableArea.Contains(newPosition))
		{
			transform.position = newPosition;
		}
		else
		{
			//Avoid 
			SetNewRandomVelocity();
		}
		
		timeThisVelocity -= Time.deltaTime;
		// timeThisVelocity starts at 0, so the first idle frame already turns. Each turn keeps
		// speed and shifts the heading by up to ±30 degrees; for example, heading 0 becomes
		// something in [-30, 30] degrees. That heading is then held for 1.5 to 4 seconds.
		if (timeThisVelocity <= 0){
			float angle = Mathf.Atan2(velocity.y, velocity.x);
			float newAngle = angle + Random.Range(-Mathf.PI/6, Mathf.PI/6);
			Vector3 newVelocity = new Vector3( Mathf.Cos (newAngle), Mathf.Sin(newAngle), 0 );
			newVelocity *= speed;
			Velocity = newVelocity;
			
			timeThisVelocity = Random.Range(1.5f, 4);
		}
		
		
		// Slerp with t = deltaTime × 2 closes a fixed fraction of the remaining angle each frame,
		// about 3% at 60 fps. This gives an eased turn.
		transform.localRotation = Quaternion.Slerp(transform.localRotation, desiredRotation, Time.deltaTime * 2f);
		
	}
	
	void AddPhysics(){
		// The existing Rigidbody check means repeated explosions add physics only once.
		if (GetComponent<Rigidbody>() != null) return;
		
		Rigidbody rBody = gameObject.AddComponent(typeof(Rigidbody)) as Rigidbody;
		rBody.isKinematic = false;
		// Gravity is off, so only explosion forces and drag move the blob from here on.
		rBody.useGravity = false;
		rBody.mass = rigidbodyMass;
		rBody.drag = rigidbodyDrag;
		rBody.angularDrag = rigidbodyAngularDrag;
		
		SphereCollider sphereCollider = gameObject.AddComponent(typeof(SphereCollider)) as SphereCollider;
		sphereCollider.radius = radius;
		
		// Once the blob has a collider, it is excluded from colliding with other blobs.
		GameController.Instance.IgnoreBlobCollisionsFromBlob(this);
	}
	
	void AddForceFromExplosion(Explosion explosion){
		
		//Use the current position of the blob, but the z of the explosion
		Vector3 explosionPosition = explosion.transform.position;
		// Using the blob's own z keeps the push direction in the xy plane.
		explosionPosition.z = transform.position.z;
		
		const float minForce = 100f;
		const float maxForce = 300f;
		const float insideForceRadius = 0.25f;
		// Full force is reached at the centre and minimum force at MaxRadius − 0.25. For example,
		// with MaxRadius 1.25 that limit is 1.0.
		float maxForceRadius = explosion.MaxRadius - insideForceRadius;
		
		//Get the direction from the explosion to the blob
		Vector3 pushDirectionVector = transform.position - explosionPosition;
		Vector3 normalizedPushDirection = pushDirectionVector.normalized;
		// A blob exactly at the explosion centre has no direction, so it is pushed along +y.
		if (normalizedPushDirection == Vector3.zero) {
			Debug.LogWarning ("Tried to spawn explosion exactly on a blob?", this);
			normalizedPushDirection = Vector3.up;
		}
		
		//Calculate how strong the push is
		float distance = pushDirectionVector.magnitude;
		// The force falls linearly with distance. Example: distance 0.5 with a limit of 1.0 gives
		// factor 0.5 and 200 force; at 1.0 or beyond it is 100.
		float normalizedDistanceFactor = 1f - Mathf.Clamp01(distance/maxForceRadius);
		float forceAmount = Mathf.Lerp(minForce, maxForce, normalizedDistanceFactor);
		
		//Add the force
		GetComponent<Rigidbody>().AddForce(normalizedPushDirection * forceAmount);
		
		//Add a bit of rotation
		GetComponent<Rigidbody>().AddTorque(Vector3.forward * Random.Range(-20f, 20f));
	}
	
	bool WouldBeHitByExplosion(Explosion explosion)
	{
		// Converting to Vector2 drops z, so this is a circle overlap test in the xy plane.
		Vector2 explosionPosition = explosion.transform.position;
		Vector2 blobPosition = transform.position;
		
		//Get the combined radius squared
		float combinedRadius = radius + explosion.MaxRadius;
		// Compares squared distances; touching circles count as a hit. For example, radius 0.5 and
		// MaxRadius 1 give 2.25, so a blob 1.5 away is hit.
		float combinedRadiusSqr = combinedRadius * combinedRadius;
		
		//Get the distance squared
		float distanceSqr = (blobPosition - explosionPosition).sqrMagnitude;
		
		//See if the combined radius is greater or equal than the distance
		return combinedRadiusSqr >= distanceSqr;
	}
	
	/// <summary>
	/// Every overlapping explosion pushes the blob, but only the first one that finds it idle kills
	/// it and counts it in the chain; later hits, and hits while spawning or leaving, return false.
	/// </summary>
	public bool HitByExplosion(Explosion explosion){
		
		if (!WouldBeHitByExplosion(explosion)) {
			return false;
		}
		
		AddPhysics();
		
		AddForceFromExplosion(explosion);
		
		
		//Handle explosion implications
		if (hitByExplosion || stateMachine.CurrentState != State.Idle) 
		{
			// A null current state also fails the comparison with Idle, so this returns false.
			return false;
		}
		
		//First time hit by explosion
		hitByExplosion = true;
		// Records how deep in the chain this death sits: one more than the level of the explosion
		// that caused it.
		explosionLevel = explosion.Level + 1;
		
		stateMachine.Event(Event.Die);
		
		return true;
	}
	
	void EntryDying()
	{
		SetCurrentRenderablePrefab(dyingRenderablePrefab);
		// The dying renderable already exists at this point, so subclasses can look it up in
		// BeginDying.
		BeginDying();
	}
	
	void UpdateDying(){
		if (currentStateBehaviour.IsStateFinished()) {
			// The whole blob is removed once the dying renderable finishes.
			DestroySelf();
		}
	}
	
	public void OnDeathExplosionSpawned(){
		isAlive = false;
		DetachChild();
		
		// Expects the Rigidbody that HitByExplosion adds. Freezing it stops further pushes.
		// Clearing isAlive stops trail emission.
		GetComponent<Rigidbody>().isKinematic = true;
	}
	
	//Transitions Out
	bool shouldTransitionOut = false;
	float transitionOutDelay = 0;
	
	public void TransitionOut(){
		shouldTransitionOut = true;
		
		// Taking the square root of a uniform value skews the delay toward 1 second. For example,
		// 0.25 becomes 0.5, and the mean is 2/3.
		float baseDelay = Random.Range(0f, 1f);
		baseDelay = Mathf.Sqrt(baseDelay);
		float maxDelay = 1f;
		
		transitionOutDelay = baseDelay * maxDelay;
	}
	
	void EntryTransitioningOut()
	{
		SetCurrentRenderablePrefab(exitRenderablePrefab);
	}
	
	void UpdateTransitioningOut(){
		if (currentStateBehaviour.IsStateFinished()){
			DestroySelf();
		}
	}
	
	public virtual void Explode(int explosionLevel){
		// Spawns an explosion at the blob's position, passing itself, and then marks itself dead
		// and detaches its child.
		GameController.Instance.SpawnExplosionAt(transform.position, 0f, explosionLevel, this);
		
		OnDeathExplosionSpawned();
	}
	
	/// <summary>
	/// Empty hook that runs right after the dying renderable is created.
	/// </summary>
	protected virtual void BeginDying()
	{
	
	}
	
}
