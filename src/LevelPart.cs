/*
 * Builds the road as a chain of parts. Each part attaches the next to its child NSP, so only the
 * unparented head moves and the rest follow through the hierarchy. A head that passes z -40 hands
 * the chain on, requests a new tail and returns to the pool. Each re-enable spawns enemies,
 * obstacles and decor at its end.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Core/LevelPart")]
public class LevelPart : MonoBehaviour
{

	public float speed = 5;
	public Transform NSP;
	
	
	public LevelPartTipe tipe = LevelPartTipe.highway;
	Transform me;
	LevelManager levelManager;
	
	public LevelPart prevPart;
	public LevelPart zeroPart;
	LevelPart nextPart;

	
	Vector3 nextNSP;
	Vector3 offset = new Vector3 (0 , 0 , 0);
	float r;
	LevelPart LMLastPart;
	public void Awake()
	{
		me=transform;
	}
	
	public void Start ()
	{
		// Requires a child named NSP.
		NSP = ((Transform)me.FindChild("NSP")).transform;
		
		levelManager = (LevelManager) Camera.main.GetComponent(typeof(LevelManager));
		GetNextPart();
	}
	
	public void GetNextPart()
	{
		// The chain grows from Start only while fewer than three parts are active.
		if(levelManager.GetActivePartCount() < 3)
		{
			nextPart = levelManager.GetLevelPart();
			nextPart.prevPart = this;
			nextPart.transform.parent = NSP;
			nextPart.transform.localPosition = Vector3.zero;
			nextPart.gameObject.SetActive(true);
		}
	}
	
	
	void ReadjustPost()
	{
		if(prevPart !=null)
			if(prevPart.gameObject.activeSelf)
				if(prevPart.NSP !=null)
					me.position = prevPart.NSP.position- Vector3.forward* speed * Time.deltaTime * 2;
		
	}
	
	
	public void GetLastPart()
	{
		LMLastPart = levelManager.GetLastPart();
		
		nextNSP = LMLastPart.NSP.position;
		nextPart = levelManager.GetLevelPart();
		
		nextPart.transform.parent = LMLastPart.NSP;
		nextPart.transform.localPosition = Vector3.zero;
		nextPart.gameObject.SetActive(true);
		
	}
	
	public void  OnEnable()
	{
		// OnEnable runs before Start, so the first enable only finds the manager; later reuses
		// from the pool spawn content.
		if(levelManager == null) levelManager = (LevelManager) Camera.main.GetComponent(typeof(LevelManager)); 
		else {
			// The float overload: a quarter of the obstacles go left (-2), a quarter in the middle
			// and half right (2).
			r = Random.Range(-1f , 1f);
			if(r < -0.5f) offset.x = -2; 
			else if( r > -0.5f && r < 0 ) offset.x = 0; 
			else offset.x = 2;
	
			
			levelManager.SpawnEnemy(NSP.position);
			// Obstacles go 19 units before the part's end, shifted sideways by the random offset.
			levelManager.SpawnObstacles(NSP.position + offset - Vector3.forward* 19 , me.name);
			if(tipe == LevelPartTipe.highway) levelManager.SpawnDecor(NSP.position);
			me.position = new Vector3(me.position.x, me.position.y, me.position.z - speed * Time.deltaTime);
		}
	}
	
	public void  LateUpdate ()
	{
		speed = levelManager.speed;
		
		// Detaching the child makes it the new unparented head, and a fresh part is attached after
		// the current last part before this one is pooled.
		if(me.position.z < -40)
		{
			NSP.GetChild(0).transform.parent = null;
			GetLastPart();
			levelManager.StorePartToPool(this);
		}
		// Only the unparented part moves itself, and it registers itself as headPart every frame.
		if(me.parent == null) 
		{
			me.position = new Vector3(me.position.x, me.position.y, me.position.z - speed * Time.deltaTime);
			levelManager.headPart = this;
		}
		
	}
}
