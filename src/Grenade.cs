/*
 * A pooled projectile. Awake hides it and makes private spark and blood effects. Spawn places it,
 * restores its trail and launches it forward at speed. A hit on the Player, or running out of
 * frames, plays an effect and returns it to the pool.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Core/Bullet")]
public class Grenade : MonoBehaviour
{
	/// <summary>
	/// Counted in frames by Update, so the flight time depends on frame rate.
	/// </summary>
	public int life = 30;
	public int damage = 1;
	public ParticleSystem sparkS;
	public Transform blood;
	public float speed =3 ;
	
	
	int 		ctr;
	Bullets 	bullet;
	ParticleSystem spark;
	
	RaycastHit hitInfo;
	Transform 	myParent;
	
	
	
	bool		hitBlood;

	public void Awake ()
	{
		ctr = life;
		gameObject.SetActive(false);
		spark = (ParticleSystem)Instantiate(sparkS, Vector3.zero, transform.rotation);
        spark.gameObject.SetActive(false);
        spark.Stop();
        
       	if(blood) 
       	{
			blood = (Transform) Instantiate(blood, Vector3.zero, transform.rotation);
        	blood.gameObject.SetActive(false);
       	}      
        // The trail length is saved and zeroed, so a pooled round draws no trail; Spawn restores
        // it.
        trail = (TrailRenderer) GetComponent(typeof(TrailRenderer)) ;
        if(trail) 
        {
        	trailTime = trail.time;
        	trail.time = 0;
        }
     }
    
    TrailRenderer trail;
    float trailTime;
    
    public void SetParent(Transform _myParent)
    {
    	myParent = _myParent;
    }
    
    public void Spawn(Vector3 post , Vector3 dir, float _distance)
    {
    	if(trail) trail.time = trailTime;
		// Spawn needs a Bullets component on the same object and turns it off on each launch.
		if(bullet == null) bullet = (Bullets) GetComponent(typeof(Bullets)) ;
		bullet.enabled = false;
    	transform.position = post;
    	transform.eulerAngles = dir;
    	ctr = life ;
    	
    	gameObject.SetActive(true);
    	// Velocity follows the forward axis that the preceding eulerAngles assignment set.
    	rigidbody.velocity = transform.forward*speed ;
    }
    
    public void OnCollisionEnter (Collision collision)
	{
		// Collisions with anything other than the Player are left to physics alone.
		if(collision.collider.transform.CompareTag("Player"))
		{
			
				hitBlood = false;
				
				// The cast component tests as true only when Health exists, so blood plays only
				// for a damageable target and sparks otherwise.
				if((Health) collision.collider.transform.GetComponent(typeof(Health)))
				{
					((Health) collision.collider.transform.GetComponent(typeof(Health))).Hurt(damage);
					hitBlood = true;
				}
				
			
			if(hitBlood)
			{
				if(blood)
				{
					blood.transform.position      = collision.contacts[0].point;
					blood.transform.rotation      = Quaternion.LookRotation(collision.contacts[0].normal);
					blood.gameObject.SetActive(true);
					((ParticleSystem) blood.gameObject.GetComponent(typeof(ParticleSystem))).Play();
				}
			} else if (spark)
			{
				
				spark.transform.position      = collision.contacts[0].point;
				spark.transform.rotation      = Quaternion.LookRotation(collision.contacts[0].normal);
				spark.gameObject.SetActive(true);
				((ParticleSystem) spark.gameObject.GetComponent(typeof(ParticleSystem))).Play();
			} 
			
			
			// The trail length is saved and zeroed again before the round returns to the pool.
			if(trail) 
	        {
	        	trailTime = trail.time;
	        	trail.time = 0;
	        }
			gameObject.SetActive(false);
		}
	}

	public void Update()
	{
		// ctr counts frames, not seconds; once it reaches zero the blood effect plays where the
		// grenade is and the grenade goes back to the pool, its trail zeroed as on a hit.
		ctr--;
		if(ctr <= 0 && blood)
		{
			blood.position = transform.position;
			blood.gameObject.SetActive(true);
			((ParticleSystem) blood.gameObject.GetComponent(typeof(ParticleSystem))).Play();
		}
		if(ctr <= 0)
		{
			if(trail) trail.time = 0;
			gameObject.SetActive(false);
		}
	}
}
