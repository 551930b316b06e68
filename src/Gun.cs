using UnityEngine;

[System.Serializable]
[AddComponentMenu("Core/Gun")]
public class Gun : MonoBehaviour
{
	
	public float	heat = 5;
	public int 		ammo; 
	public int 		bulletLeft = 0;
	public AudioClip   shootSound;
	private UnityScript.Lang.Array	bulletPool = new UnityScript.Lang.Array();
	public Material    image;
	public string 	type = "rifle";
	public string 	attack = "shoot";
	public Transform 	bullet1;
	public Transform	muzzle;
	public int 		damage;
	public float  	accuracy;
	public float   	RoF = 30;
	public float  	range;
	public int 		weight;
	public int 		reloadTime;
	public int 		capacity = 30;
	public int		burst;
	public int		price;
	public bool		shotgun;
	public bool		auto;
	
	public string    _name;
	public string   desc;
	
	
	[HideInInspector]
	public bool firing = false;
	public float coolDown = 0;
	public bool overHeat = false;
	
	 
	Transform flare;
	Vector3 offset;
	float r2f;
	
	
	float distance;
	Transform me;
	Vector3 post,rot;
	
	float dmg;
	int bulletCtr, shotPerFire = 1;

	AudioSource sound;
	Color muzzleColor;
	
	public void Start()
	{
		me = transform;
		sound = (AudioSource) GetComponent(typeof(AudioSource));
		flare = me.FindChild("Flare");
		// A shotgun lets its whole burst go at once, as one spread volley.
		if(shotgun) shotPerFire = Mathf.Max(burst, 1);
	}
	
	public void Update()
	{
		// The gun cools by four times its heat a second; once cold, an overheated gun fires again.
		coolDown = Mathf.Max(0, coolDown - heat * 4 * Time.deltaTime);
		if(coolDown <= 0) overHeat = false;
		
		firing = bulletLeft > 0;
		if(flare) flare.gameObject.SetActive(firing);
		
		// The rounds of a burst leave at RoF a second. A gun with a capacity spends an ammo a
		// volley, and its burst ends when it runs dry.
		r2f -= Time.deltaTime;
		while(bulletLeft > 0 && r2f <= 0)
		{
			for(int i = 0; i < shotPerFire; i++) Shoot();
			bulletLeft = Mathf.Max(0, bulletLeft - shotPerFire);
			if(capacity >= 0 && --ammo <= 0) bulletLeft = 0;
			r2f += 1 / RoF;
		}
		if(r2f < 0) r2f = 0;
	}
	
	/// <summary>
	/// Takes a round from the pool, or makes one when all are flying, and sends it off from the
	/// muzzle along the aim the gun had when it fired, spread by accuracy in degrees.
	/// </summary>
	void Shoot()
	{
		Transform round = null;
		for(int i = 0; i < bulletPool.length && round == null; i++)
		{
			bulletCtr = (bulletCtr + 1) % bulletPool.length;
			if(!((Transform) bulletPool[bulletCtr]).gameObject.activeSelf) round = (Transform) bulletPool[bulletCtr];
		}
		if(round == null)
		{
			round = (Transform) Instantiate(bullet1);
			bulletPool.Add(round);
		}
		
		post = muzzle ? muzzle.position : me.position;
		Vector3 dir = rot + offset + Random.insideUnitSphere * accuracy;
		// A damage of -1 means the gun's own.
		float hurt = dmg < 0 ? damage : dmg;
		
		Bullets bullet = (Bullets) round.GetComponent(typeof(Bullets));
		if(bullet)
		{
			bullet.SetParent(me.root);
			bullet.damage = hurt;
			bullet.range = range;
		}
		Grenade grenade = (Grenade) round.GetComponent(typeof(Grenade));
		if(grenade)
		{
			grenade.SetParent(me.root);
			grenade.damage = (int) hurt;
			grenade.Spawn(post, dir, distance);
		}
		else
		{
			round.position = post;
			round.eulerAngles = dir;
			round.gameObject.SetActive(true);
		}
		
		if(sound && shootSound && PlayerData.sound)
		{
			sound.clip = shootSound;
			sound.Play();
		}
	}
	
	public float Fire(Vector3 rots, float _distance)
	{
		// The -1 damage is stored as dmg; the inner result is handed back.
		return Fire(rots , _distance , -1);
	}
	
	public float Fire(Vector3 rots, float _distance, double _dmg)
	{
		// -999 means a burst is still running or the gun is overheated; -1 means empty; otherwise
		// accuracy is returned.
		if(bulletLeft > 0) return -999;
		
		// Heat accumulates per shot: heat 5 triggers overheat on the call after 20 shots.
		if(coolDown >= 100) overHeat = true;
		
		if(overHeat) return -999;
		
		dmg = (float)_dmg;

		coolDown += heat;
		
		// A negative capacity lets the gun fire with no ammo.
		if(ammo > 0 || capacity < 0)
		{
			offset = transform.eulerAngles - rots;
			rot = rots;
			bulletLeft = burst;
			if(muzzle) post = muzzle.position;
			else post = transform.position;
			distance = _distance;
			return accuracy;
		}
		else return -1;
		
		
		
	}
}
