/*
 * Drives one pooled road enemy through a small state machine held in the action delegate. Update
 * runs the current state each frame with the frame time. InGame steers and paces the car and calls
 * Die once health reaches zero. Die pays the player and picks the next state, SlowingDown or
 * RollAndBurn, or hides the object. The collision handlers check whether the state is RollAndBurn
 * before choosing what to do. ReSpawn reuses the same object: it resets health, speed and state,
 * and reactivates it only over ground.
 */
using UnityEngine;
   	

[System.Serializable]
[AddComponentMenu("Core/Enemy")]
public class Enemy : MonoBehaviour
{	
	Health 			health;
	Rigidbody 		rigidBody;
	LevelManager 	levelManager;
	Vector2 		v;
	Player 			player;
	float 			speed;
	Transform 		me;
	int 			i;
	/// <summary>
	/// The current per-frame behaviour; Update skips it when null, and the rolling state is
	/// recognised by comparing this delegate with RollAndBurn.
	/// </summary>
	System.Action<float> action;
	Turret 			turret;
	/// <summary>
	/// A z threshold inside which the car changes pace; it is zero until ReSpawn picks one.
	/// </summary>
	float 			wantedDistFromPlayer;
	SmoothFollow 	smoothFollow;
	/// <summary>
	/// The world y of the collider centre at Start, later used as the pivot offset along the car's
	/// up axis while it rolls.
	/// </summary>
	float 			height;
	Rigidbody 		rb;
	
	[SerializeField]
	bool speedUpWhenClose;
	[SerializeField]
	float maxSpeed = 30;
	[SerializeField]
	float minSpeed = 10;
	[SerializeField]
	OnDie onDie;
	[SerializeField]
	int credPrize;
	[SerializeField]
	ParticleEmitter burning;
	[SerializeField]
	ParticleEmitter fireAndSmoke;
	[SerializeField]
	ParticleSystem explotion;
	[SerializeField]
	GameObject dropItem;
	
	bool LBumper;
	bool RBumper;
	RaycastHit rayHit;

	
	public void Awake() 
	{
		// Both components are read from the main camera, so they must sit on the camera object.
		levelManager = (LevelManager) Camera.main.GetComponent(typeof(LevelManager));
		smoothFollow = (SmoothFollow) Camera.main.GetComponent(typeof(SmoothFollow));
	}
	
	
	// Use this for initialization
	public void Start ()
	{
		me = transform;		
		
		rigidBody = (Rigidbody) GetComponent(typeof(Rigidbody));
		health = (Health) GetComponent(typeof(Health));
		player = (Player) GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Player));
		// The int overload excludes the upper bound, so the starting yaw is -10 to 9 degrees.
		int newRotation=  Random.Range(-10,10);
		Vector3 rot = me.eulerAngles;
		rot.y = newRotation;
		me.eulerAngles = rot;
		
		// Each enemy keeps its own copy of the explosion, parked far away and inactive; the field
		// now points at that copy, and Die moves it into place.
		explotion = (ParticleSystem) Instantiate(explotion, new Vector3(999, 999, 999), Quaternion.identity);
		explotion.gameObject.SetActiveRecursively(false);		
		
		// The flame copy rides 0.25 above the car's origin and stays off until Die turns it on.
		burning = (ParticleEmitter)Instantiate(burning);
		burning.gameObject.SetActive(false);
		burning.transform.parent = me;
		burning.transform.localPosition = new Vector3(0, 0.25f, 0);
		
		height = collider.bounds.center.y;
		
		// A new enemy starts in its driving state.
		action = this.InGame;
		rb = rigidbody;
		// The prefab reference is replaced by one inactive instance, which Die places and shows.
		if (dropItem){
			dropItem = (GameObject) Instantiate(dropItem);
			dropItem.SetActive(false);
		}
		
	}
	
	/// <summary>
	/// Acts only while rolling: each hit cuts speed by a quarter, takes 25 from a Player's Health,
	/// and deactivates another enemy whose origin is at or above this car's collider centre.
	/// </summary>
	public void OnCollisionEnter(Collision collision)
	{
		if(action != (System.Action<float>) this.RollAndBurn) return;
		speed *= 0.75f;
		if(collision.collider.transform.CompareTag("Player")) ((Health) collision.collider.GetComponent(typeof(Health))).Hurt(25);
		if(collision.collider.transform.CompareTag("Enemy"))
		if(collision.collider.transform.position.y >= me.collider.bounds.center.y) collision.collider.gameObject.SetActive(false);
	}
	
	
	public void OnCollisionStay(Collision collision)
	{
		Vector3 rot;
		
		if(action == (System.Action<float>) this.RollAndBurn) 
		{
			// When the first contact's normal points mostly upward, the rolling car is kicked up
			// at 5 units a second, so it bounces along the ground.
			if(collision.contacts[0].normal.y > 0.5f)
			{
				rigidBody.velocity = rigidBody.velocity = new Vector3(rigidBody.velocity.x, 5 , rigidBody.velocity.z);
			}
			
		} 
		else
		{
			for (i=0; i<collision.contacts.Length; i++) 
			{ 
				// Against another enemy, yaw eases toward -10 when that car is to the right and
				// toward +10 when it is to the left. At -10, InGame's sideways speed is
				// sin(-10°)*10 ≈ -1.7, which moves this car away.
				if(collision.collider.CompareTag("Enemy"))
				{
					if(collision.contacts[i].otherCollider.transform.position.x > me.position.x)
					{
						rot = me.eulerAngles;
						rot.y = Mathf.LerpAngle(me.eulerAngles.y , -10 , Time.deltaTime);
						me.eulerAngles = rot;
					}
					if(collision.contacts[i].otherCollider.transform.position.x < me.position.x)
					{
						rot = me.eulerAngles;
						rot.y = Mathf.LerpAngle(me.eulerAngles.y , 10 , Time.deltaTime);
						me.eulerAngles = rot;
					}
				}
				else
				{
					
					// A side wall halves the car's roll each frame of contact, with the sign set
					// by the wall's side; a roll of 20 becomes 10 or -10.
					if(collision.contacts[i].normal.x > 0.5f)
					{
						rot = me.eulerAngles;
						rot.z = -Mathf.Abs(Mathf.DeltaAngle(0 , me.eulerAngles.z)) * 0.5f;
						me.eulerAngles = rot;
					}
					
					if(collision.contacts[i].normal.x < -0.5f)
					{
						rot = me.eulerAngles;
						rot.z = Mathf.Abs(Mathf.DeltaAngle(0 , me.eulerAngles.z)) * 0.5f;
						me.eulerAngles = rot;
					}
					
					
				}
			}
		}		
	}
	
	
	
	
	
	/// <summary>
	/// Resets the pose and hides the car, then casts down from 10 units above, over 99 units. Only
	/// a hit on a collider named "Cube" restores the car: health is scaled by checkpoint, for
	/// example base 100 at checkpoint 3 gives 130, and speed, state and distance are reset before
	/// the car is reactivated.
	/// </summary>
	public void ReSpawn(Vector3 where)
	{
		if(smoothFollow && action == (System.Action<float>) this.RollAndBurn) smoothFollow.cinematicSlowMo = false;
		
		if(me == null) me = transform;
		me.position = where;
		me.eulerAngles=  Vector3.zero;
		int newRotation=  Random.Range(-10,10);
		Vector3 rot = me.eulerAngles;
		rot.y = newRotation;
		me.eulerAngles = rot;
		// Hiding first means the car stays inactive when no ground is found below.
		gameObject.SetActive(false);
		if(Physics.Raycast(me.position + Vector3.up * 10, Vector3.down, out rayHit, 99))
		{
			if(rayHit.collider.name == "Cube")
			{
				if(health!=null){
					health.maxHealth = health.baseHealth * (1 + (levelManager.currentCheckPoint * 0.1f));
					health.ResetHealth();
				}
				speed = 20;
				action = this.InGame;
				// The int overload gives 25 to 39.
				wantedDistFromPlayer = Random.Range(25,40);
				gameObject.SetActive(true);
			}
		}		
		// The flame is turned off whether or not the respawn succeeded.
		burning.gameObject.SetActive(false);
		
	}
	
	
	void InGame(float dt)
	{
		Vector3 rot;
		
		// Forward speed comes from v.y, speed relative to the road, and sideways speed from last
		// frame's v.x; vertical velocity is left to physics.
		rigidBody.velocity = new Vector3(rigidBody.velocity.x, rigidBody.velocity.y, v.y);
		
		rigidBody.velocity = new Vector3(v.x, rigidBody.velocity.y, rigidBody.velocity.z);
		
	
		// Two 15-unit feelers reach forward at half height, 2.5 to either side. When exactly one
		// of them hits, yaw eases 5% toward +30 (left feeler) or -30 (right feeler), which carries
		// the car away from the side that was hit.
		LBumper = Physics.Linecast(me.position + me.up *0.5f - me.forward , me.position + me.up * 0.5f + me.forward * 15 - me.right * 2.5f);
		RBumper = Physics.Linecast(me.position + me.up *0.5f - me.forward , me.position + me.up * 0.5f + me.forward * 15 + me.right * 2.5f);
		Debug.DrawLine(me.position + me.up *0.5f - me.forward , me.position + me.up * 0.5f + me.forward * 15 - me.right * 2.5f , LBumper? Color.red : Color.green);
		Debug.DrawLine(me.position + me.up *0.5f - me.forward , me.position + me.up * 0.5f + me.forward * 15 + me.right * 2.5f , RBumper? Color.red : Color.green);
		if (LBumper != RBumper)
		{
			if (LBumper)
			{
				rot =       me.eulerAngles;
				rot.y = Mathf.LerpAngle(me.eulerAngles.y , 30,      0.05f);
				me.eulerAngles = rot;
			}
			if (RBumper)
			{
				rot =       me.eulerAngles;
				rot.y = Mathf.LerpAngle(me.eulerAngles.y , -30,      0.05f);
				me.eulerAngles = rot;
			}
		}
		// The constant converts degrees to radians, so a yaw of 30 gives a sideways speed of 5.
		v.x = Mathf.Sin(0.017453292f * me.eulerAngles.y)*10;
		v.y = speed - levelManager.speed;
		
		// Beyond the wanted distance the car drops to minSpeed. Inside it, a car with
		// speedUpWhenClose eases toward maxSpeed once below z 10 and otherwise keeps its speed;
		// any other car eases toward 20.
		if(me.position.z <= wantedDistFromPlayer) {
			if(speedUpWhenClose) 
			{
				if(me.position.z < 10)                         speed = Mathf.Lerp(speed , maxSpeed , Time.deltaTime * 5);
			} 
			else
			{
				speed = Mathf.Lerp(speed , 20 , Time.deltaTime * 5);
			}
		} else {
			speed = minSpeed;
		}
		// A car above 0.1 that is still rising is snapped back to 0.1 and its vertical velocity is
		// reversed, which keeps it on the road.
		if(me.position.y > 0.1f)
		
			if(rb.velocity.y > 0)
			{
				me.position = me.position = new Vector3(me.position.x , 0.1f , me.position.z);
				rb.velocity = rb.velocity = new Vector3(rb.velocity.x , rb.velocity.y * -1 , rb.velocity.z);
			}
		
		// The check runs only in this state, and Die leaves it, so a death is handled once per
		// life.
		if(health.health <= 0) Die();
	}
	
	
	/// <summary>
	/// Explode shows the blast and hides the car at once. SlowingDown adds flames and starts from
	/// minSpeed. RollAndBurn is a coin flip between a launched, spinning roll with yaw ±90 and
	/// slowing down at the current speed.
	/// </summary>
	void Die()
	{
		
		player.AddCash(credPrize);
		if(dropItem)
		{
			dropItem.transform.position = me.position;
			dropItem.SetActive(true);
		}
		switch(onDie)
		{
		case OnDie.explode:
			if(explotion)
			{
				explotion.transform.position = me.position;
				explotion.gameObject.SetActive(true);
				explotion.Play();
			}
			gameObject.SetActive(false);
			break;
		case OnDie.slowDown:
			if(explotion)
			{
				explotion.transform.position = me.position;
				explotion.gameObject.SetActive(true);
				explotion.Play();
			}		
			if(burning) burning.gameObject.SetActive(true);
			
			action = this.SlowingDown;
			speed = minSpeed;
			break;
		case OnDie.rollAndBurn:
			if(explotion)
			{
				explotion.transform.position = me.position;
				explotion.gameObject.SetActive(true);
				explotion.Play();
			}		
			if(burning) burning.gameObject.SetActive(true);
			if(Random.value > 0.5f) 
			{
				rigidBody.velocity = new Vector3(rigidBody.velocity.x, Random.Range(6,10), rigidBody.velocity.z);
				action = this.RollAndBurn;
				
				// Cinematic slow motion starts only within 3 units of the player in x and with z
				// between 7.5 behind and 22.5 ahead of the player.
				if(Mathf.Abs(me.position.x - player.transform.position.x) <3)
				if(Mathf.Abs(me.position.z - (player.transform.position.z + 7.5f)) < 15)
				smoothFollow.cinematicSlowMo = true;
				
				if(Random.value > 0.5f) me.eulerAngles = new Vector3(me.eulerAngles.x, 90, me.eulerAngles.z);
				else                me.eulerAngles = new Vector3(me.eulerAngles.x, -90, me.eulerAngles.z);
			}
			else action = this.SlowingDown;
			break;
		}
		
		
		
		
		
	}
	
	
	/// <summary>
	/// Speed falls 3 per second until it is no longer above 5. The flame's world velocity follows
	/// the road speed, so the smoke drifts with the scenery.
	/// </summary>
	void SlowingDown(float dt)
	{
		if(speed > 5)	speed -= dt * 3;
		v.y = speed - levelManager.speed;
		rigidBody.velocity = new Vector3(rigidBody.velocity.x, rigidBody.velocity.y, v.y);
		burning.worldVelocity = new Vector3(burning.worldVelocity.x, burning.worldVelocity.y, speed - levelManager.speed);
	}
	
	
	/// <summary>
	/// Speed falls 5 per second with no floor, and the car spins 1000 degrees a second about the
	/// world x axis. Passing z 0 ends the slow motion.
	/// </summary>
	void RollAndBurn(float dt)
	{
		speed -= dt * 5;
		me.RotateAround(me.position + me.up*height, Vector3.right , 1000  * dt);
		v.y = speed - levelManager.speed;
		rigidBody.velocity = new Vector3(rigidBody.velocity.x, rigidBody.velocity.y, v.y);
		burning.worldVelocity = new Vector3(burning.worldVelocity.x, burning.worldVelocity.y, speed - levelManager.speed);
		if(me.position.z < 0)        smoothFollow.cinematicSlowMo = false;
		
	}
	
	
	void Dying(float dt)
	{
	}
	
	// Update is called once per frame
	public void Update ()
	{
		// After the state runs, z is held at 60 or below. The car hides itself once it is behind z
		// -4 or more than 5 below the player, a check the clamping branch skips.
		if(action != null) action(Time.deltaTime);
		if(me.position.z > 60) 
		{
			me.position = me.position = new Vector3(me.position.x , me.position.y , 60);
		}
		else
		{
			if(me.position.z < -4 || me.position.y < player.transform.position.y - 5) gameObject.SetActive(false);

		}
		
		
	}	
	
}


public enum OnDie
{
	explode,
	slowDown,
	rollAndBurn,
}
