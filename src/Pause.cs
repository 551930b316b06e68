/*
 * Runs the pause menu. Show fills in bounty and score and activates the menu. Update raycasts each
 * left click to a named button that resumes, opens the shop after saving, quits, restarts, or
 * toggles the sound and music flags in PlayerData. Start labels the sound and music buttons from
 * the stored flags.
 */
using UnityEngine;

public class Pause : MonoBehaviour {
	
	[SerializeField] private TextMesh score;
	[SerializeField] private TextMesh bounty;
	[SerializeField] private GameObject yesNo;
	
	private GameObject go;
	private Camera cam;
	private Player player;
	private RaycastHit rayHit;
	
	private GameObject loadingScreen;
	private AudioSource clickS;
	
	// Use this for initialization
	public virtual void Start () {
		
		player = (Player) GameObject.FindGameObjectWithTag ("Player").GetComponent(typeof(Player));
		clickS = (AudioSource) GetComponent(typeof(AudioSource));
		// The main camera is both the raycast source and the holder of LevelManager.
		cam = Camera.main;
		
		(transform.FindChild("Sound/Text").GetComponent(typeof(TextMesh)) as TextMesh).text = "SOUND:"+(PlayerData.sound?" ON":"OFF");
		(transform.FindChild("Music/Text").GetComponent(typeof(TextMesh)) as TextMesh).text = "MUSIC:"+(PlayerData.music?" ON":"OFF");
		
	}
	
	/// <summary>
	/// Bounty comes before score; both values are only displayed.
	/// </summary>
	public virtual void Show(int _bounty, int _score){
		bounty.text = _bounty.ToString();
		score.text = _score.ToString();
		gameObject.SetActive(true);
	}
	
	// Update is called once per frame
	public virtual void Update () {
		
		if(Input.GetMouseButtonDown(0)){
			 go = GetBtn(Input.mousePosition);
		     if(go != null){
		        if(go.name == "Resume"){
		        	// Resuming is handed to Player; this menu does not deactivate itself here.
		        	player.UnPause();
		        }else if(go.name == "Garage"){
		        	((LevelManager)cam.GetComponent(typeof(LevelManager))).ShowLoadingScreen();
		        	// save
		        	PlayerData.Save(()=>Application.LoadLevel("Shop"));
		        	
		        }else if(go.name == "Quit"){
		        	Application.Quit();
		        }else if(go.name == "Restart"){
		        	((LevelManager)cam.GetComponent(typeof(LevelManager))).ShowLoadingScreen();
					Application.LoadLevel("Game");
				}else if(go.name == "Music"){
					// Music is started or stopped on the main camera's AudioSource right away, not
					// just stored.
					PlayerData.music = !PlayerData.music;
					(go.GetComponentInChildren(typeof(TextMesh)) as TextMesh).text = "MUSIC:" +(!PlayerData.music?"OFF":" ON");
					if(PlayerData.music)Camera.main.audio.Play();
					else Camera.main.audio.Stop();
				}else if(go.name == "Sound"){
					// Only the flag and the label change here; the new value decides whether the
					// click below plays.
					PlayerData.sound = !PlayerData.sound;
					(go.GetComponentInChildren(typeof(TextMesh)) as TextMesh).text = "SOUND:" +(!PlayerData.sound?"OFF":" ON");
				}
		       // This runs after the branch, so switching sound off is silent while switching it
		       // on plays the click.
		       if(PlayerData.sound)clickS.Play();
		     }
		}
	}
	
	/// <summary>
	/// Returns the object hit within 100 units along the camera ray, or null on a miss.
	/// </summary>
	private GameObject GetBtn(Vector2 post){
		if(Physics.Raycast(cam.ScreenPointToRay(post),out rayHit , 100))return rayHit.transform.gameObject;
		else return null;
	}
}
