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
	
	public float Fire(Vector3 rots, float _distance)
	{
		// The -1 damage is stored as dmg; this overload always returns 0 and discards the inner
		// result.
		Fire(rots , _distance , -1);
		return 0;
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
