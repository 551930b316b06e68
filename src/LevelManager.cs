/*
 * Feeds level segments from three pools of inactive copies made in Awake: highway, tunnel and
 * sewer. Each GetLevelPart call hands out a random part of the current region and removes it from
 * its pool, and StorePartToPool returns it by its tipe. Every eleventh call may switch region,
 * swapping the music and handing out the single tunnel entrance when moving into a tunnel. The
 * last part handed out stays in item for GetNSP and GetLastPart. Spawn requests pass on to the
 * enemy, obstacle and decor managers on the same GameObject.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Manager/LevelManager")]

[System.Serializable]
public class LevelManager : MonoBehaviour {
	[SerializeField]
	private LevelPart[] highWayParts;
	[SerializeField]
	private LevelPart[] tunnelWayParts;
	[SerializeField]
	private LevelPart[] sewerWayParts;
	[SerializeField]
	private int poolPerPartCount = 2;
	[SerializeField]
	private int segmentLength = 5;
	public float speed = 5;
	public Material roadMat;
	public LevelPart headPart;
	public LevelPart tunnelEntrance;
	[SerializeField]
	private AudioClip highWayMusic;
	[SerializeField]
	private AudioClip tunnelMusic;
	[SerializeField]
	private AudioClip sewerMusic;
	public int  currentCheckPoint;

	private AudioSource musicSource;

	private int segmentCounter;
	private EnemyManager  enemyManager;
	private ArrayList availableHighWayPart;
	private ArrayList availableTunnelPart;
	private ArrayList availableSewerPart;
	private ObstacleManager obstacleManager;
	private DecorManager decoManager;

	private LevelPartTipe currentType;

	private GameObject loadingScreen;

	private float r;
	private RaycastHit hitRay;

	/// <summary>
	/// Counts parts in use as all pooled copies minus idle ones. With 3 highway, 2 tunnel and 1
	/// sewer prefab and a pool size of 2 there are 12 copies, and 9 idle leaves 3. The tunnel
	/// entrance is not counted.
	/// </summary>
	public virtual int GetActivePartCount (){
		var total = highWayParts.Length + tunnelWayParts.Length + sewerWayParts.Length;
		total = total * poolPerPartCount;
		var available = availableHighWayPart.Count  + availableTunnelPart.Count + availableSewerPart.Count;
		return total - available;
	}
		
	public virtual void Awake () {
		LevelPart obj;
		// The entrance is one scene copy, never pooled, reused for every move into a tunnel.
		tunnelEntrance = (LevelPart) Instantiate(tunnelEntrance);
		tunnelEntrance.gameObject.SetActive(false);
		availableHighWayPart = new ArrayList();
		for(int count = 0 ; count<poolPerPartCount ;count++){
			for(int i=0 ; i < highWayParts.Length ;i++){
				var part = highWayParts[i];
				obj = (LevelPart) Instantiate(part);
				obj.gameObject.SetActive(false);
				availableHighWayPart.Add(obj);
				
			}
		}
		availableTunnelPart = new ArrayList();
		
		for(int count = 0 ; count<poolPerPartCount ;count++){
			for(int i=0 ; i < tunnelWayParts.Length ;i++){
				var part = tunnelWayParts[i];
				obj = (LevelPart) Instantiate(part);
				obj.gameObject.SetActive(false);
				availableTunnelPart.Add(obj);
			}
		}
		
		availableSewerPart = new ArrayList();
		
		for(int count = 0 ; count<poolPerPartCount ;count++){
			
				for(int i=0 ; i < sewerWayParts.Length ;i++){
				var part = sewerWayParts[i];
				obj = (LevelPart) Instantiate(part);
				obj.gameObject.SetActive(false);
				availableSewerPart.Add(obj);
			}
		}

		this.obstacleManager = (ObstacleManager) this.gameObject.GetComponent(typeof(ObstacleManager));
		this.decoManager = (DecorManager) this.gameObject.GetComponent(typeof(DecorManager));
		this.enemyManager =(EnemyManager) this.gameObject.GetComponent(typeof(EnemyManager));

		// GameObject.Find only sees active objects, so the screen is found while active, then
		// hidden and kept by reference for ShowLoadingScreen.
		loadingScreen = GameObject.Find("LoadingScreen");
		

		loadingScreen.SetActive(false);
		

		musicSource =(AudioSource)Camera.main.audio;
		musicSource.clip = highWayMusic;
		if(PlayerData.music){
			musicSource.Play();
		}
	}
	public virtual void ShowLoadingScreen(){
		loadingScreen.SetActive(true);
	}
	public virtual void StorePartToPool(LevelPart part){
		if(part == null) return;
		// The entrance is only hidden, not added to a pool, since GetLevelPart hands it out
		// directly.
		if(part==tunnelEntrance){
			part.gameObject.SetActive(false);
			return;
		}

		part.gameObject.SetActive(false);
		if(part.tipe == LevelPartTipe.highway){
			availableHighWayPart.Add(part);
		}else if(part.tipe == LevelPartTipe.tunnel){
			availableTunnelPart.Add(part);
		}else if(part.tipe == LevelPartTipe.sewer){
			availableSewerPart.Add(part);
		}
	}
	
	private LevelPart item;
	/// <summary>
	/// Reads NSP of the last handed-out part. GetLastPart fills NSP when it is empty, and item is
	/// unset until GetLevelPart runs.
	/// </summary>
	public virtual Vector3 GetNSP(){
		
		
		return item.NSP.position;
		
	}
	private void ChangeMusic(AudioClip newMusic){
		// Leaves the clip alone when it is already set, so staying in a region does not restart
		// its track.
		if(musicSource.clip == newMusic) return;
		musicSource.clip=newMusic;

		if(PlayerData.music){
			musicSource.Play();
		}
	}
	public virtual LevelPart GetLevelPart(){
		segmentCounter++;
		// The region may change on every eleventh call: the counter runs 1 to 11, then resets to
		// 0.
		if(this.segmentCounter > 10){
			this.segmentCounter =0;
			if(currentType == LevelPartTipe.highway){
				//highway, stay on highway or transition to tunnel
				if(Random.value < 0.5f){
					currentType = LevelPartTipe.highway;
					ChangeMusic(highWayMusic);
				}else{
					// Moving into a tunnel returns the entrance at once, and the counter restart
					// leaves ten regular tunnel parts before the next choice.
					item = tunnelEntrance;
						currentType = LevelPartTipe.tunnel;
						ChangeMusic(tunnelMusic);
					return item;
				}
			}else if(currentType == LevelPartTipe.sewer){
				//sewage, stay in sewer or transition to tunnel
				if(Random.value < 0.5f){
					currentType = LevelPartTipe.sewer;
					ChangeMusic(sewerMusic);
				}else{
					item = tunnelEntrance;
					currentType = LevelPartTipe.tunnel;
					ChangeMusic(tunnelMusic);
					return item;
				}
			}else{
				// tunnel  transition to highway or sewage
				r = Random.value;
				
				if(r < 0.33f){
					currentType = LevelPartTipe.highway;
					ChangeMusic(highWayMusic);
				}else if(r < 0.66f){
					currentType = LevelPartTipe.sewer;
					ChangeMusic(sewerMusic);
				}else{
					item = tunnelEntrance;
					currentType = LevelPartTipe.tunnel;
					ChangeMusic(tunnelMusic);
					return item;
				}
			}
		}
		if(currentType == LevelPartTipe.highway){
			// An empty pool gives null and leaves item on the previous part.
			if(availableHighWayPart.Count>0){
				item =(LevelPart) availableHighWayPart[Random.Range(0, availableHighWayPart.Count)];
				availableHighWayPart.Remove(item);
				return item;
			}else{
				return null;
			}
		}else if(currentType == LevelPartTipe.sewer){
			if(availableSewerPart.Count>0){
				item = (LevelPart)availableSewerPart[Random.Range(0, availableSewerPart.Count)];
				availableSewerPart.Remove(item);
				return item;
			}else{
				return null;
			}
		}else{
			if(availableTunnelPart.Count>0){
				item =(LevelPart) availableTunnelPart[Random.Range(0, availableTunnelPart.Count)];
				availableTunnelPart.Remove(item);
				return item;
			}else{
				return null;
			}
		}
	}
	public virtual LevelPart GetLastPart (){
		// Looks up the child named NSP once and caches it on the part.
		if(item.NSP==null){
			item.NSP=item.transform.FindChild("NSP");
		}
		return item;
	}
	public virtual void SpawnEnemy(Vector3 where){
		this.enemyManager.SpawnAt(where);
	}
	public virtual void SpawnObstacles(Vector3 where,string dir){
		this.obstacleManager.SpawnAt(where,dir);
	}
	public virtual void SpawnDecor(Vector3 where){
		this.decoManager.SpawnAt(where);
	}
	/// <summary>
	/// Ends the analytics session held by SplashScreen when the app pauses and starts a new one
	/// when it resumes; quitting also ends it.
	/// </summary>
	public virtual void OnApplicationPause(bool paws){
		if(!paws){
			SplashScreen._flurryAgent.onStartSession("YOUR_FLURRY_API_KEY");
		}else{
			SplashScreen._flurryAgent.onEndSession();
		}
	}
	public virtual void OnApplicationQuit() {
		SplashScreen._flurryAgent.onEndSession();
	}
}
