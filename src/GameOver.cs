/*
 * Runs the game-over panel. It shows score and bounty and routes raycast-hit button names to
 * several actions: restarting, opening the shop, spending a continue, submitting a code that
 * grants continues, or submitting the score after a Facebook login. Sub-panels are GameObjects
 * toggled on and off, and an active submitingGroup acts as a busy state that blocks button input.
 * The Facebook path is polled: ConnectWithFB raises submittingViaFB, and Update waits for
 * VarBridge.FBToken to become non-null before logging in through Connection. Server replies arrive
 * through the OnLoggedIn, OnSubmitScore and OnSubmitCode callbacks.
 */
using UnityEngine;

public class GameOver : MonoBehaviour {
	
	[SerializeField] private TextMesh continues;
	[SerializeField] private GameObject continueSubmit;
	[SerializeField] private GameObject continueGroup;
	[SerializeField] private TextMesh enterCodeText1;
	[SerializeField] private TextMesh enterCodeText2;
	
	[SerializeField] private GameObject submitGroup;
	[SerializeField] private GameObject connectFBGroup;
	
	[SerializeField] private GameObject submitingGroup;
	
	[SerializeField] private GameObject errorGroup;
	
	private GameObject go;
	private Camera cam;
	private Player player;
	private RaycastHit rayHit;
	private TextMesh text;
	private bool inputEnabled;
	private AudioSource clickS;
	
	private TouchScreenKeyboard keyboard;
	private int activeCode;
	private bool submittingViaFB;
	


	// Use this for initialization
	public void Start () {
		player = (Player) GameObject.FindGameObjectWithTag ("Player").GetComponent(typeof(Player));
		clickS = (AudioSource) GetComponent(typeof(AudioSource));
		cam = Camera.main;
		
	}
	
	/// <summary>
	/// Each time the panel is shown it resets to the continue/submit choice, with the other
	/// sub-panels hidden and input enabled.
	/// </summary>
	public void OnEnable(){
		inputEnabled = true;
		continueSubmit.SetActive(true);
		continueGroup.SetActive(false);
		submitGroup.SetActive(false);
		submitingGroup.SetActive(false);
		connectFBGroup.SetActive(false);
		errorGroup.SetActive(false);
		
		// OnEnable runs before Start on first activation, so the text mesh is looked up here.
		text = (TextMesh) transform.FindChild("Pivot/Text").GetComponent(typeof(TextMesh));
		text.text = "Score    : " + PlayerData.score+"\n";
		text.text += "Bounty   : " + PlayerData.cash+"\n";
		
		continues.text = "CONTINUE (" + PlayerData.continues+")";
	}
	
	private void OnLoggedIn(bool success){
		if(success){	
			// The score is sent only after a successful login; OnSubmitScore then restores the
			// main choice.
			StartCoroutine(Connection.SaveScore(PlayerData.scorePerCheckPoint,OnSubmitScore));
		}else{
			submitingGroup.SetActive(false);
			errorGroup.SetActive(true);
			((TextMesh)errorGroup.transform.FindChild("Text").GetComponent(typeof(TextMesh))).text = "No Internet Connetion";
		}
	}
	
	// Update is called once per frame
	public void Update () {
		
		// Mirrors what is typed on the on-screen keyboard into the code field that opened it.
		if(keyboard != null){
			if(activeCode == 1)enterCodeText1.text = keyboard.text;
			else if (activeCode == 2)enterCodeText2.text = keyboard.text;
		}
		
		// While the flag is set, the submitting panel is shown and the token is checked on every
		// frame.
		if(submittingViaFB){
			
			if(!submitingGroup.activeSelf){
				connectFBGroup.SetActive(false);
				submitGroup.SetActive(false);
				submitingGroup.SetActive(true);
			}
			
			// A null token means the login is still pending. "Failed" sends the player back to the
			// connect prompt, and any other value leads to a Connection login.
			if(VarBridge.FBToken != null){
				if(VarBridge.FBToken != "Failed"){
					// continue
					submittingViaFB = false;

					StartCoroutine(Connection.Login(OnLoggedIn));
				}else{
					submittingViaFB = false;
					connectFBGroup.SetActive(true);
					submitGroup.SetActive(false);
					submitingGroup.SetActive(false);
				}
			}
		}
		
		// Clicks are ignored while a request is running, so a second request cannot be started.
		if(submitingGroup.activeInHierarchy)return;
		
		// inputEnabled turns false once a scene load begins, so later clicks do nothing.
		if(Input.GetMouseButtonDown(0) && inputEnabled){
			 go = GetBtn(Input.mousePosition);
			 if(go != null){
			 	clickS.Play();
		        if(go.name == "Garage"){
		        	inputEnabled = false;
		        	((LevelManager)cam.GetComponent(typeof(LevelManager))).ShowLoadingScreen();
		        	Application.LoadLevel("Shop");
		        }else if(go.name == "Continue"){
		        	// With continues left, one is spent, the player respawns and the count is
		        	// saved. With none left, the code-entry group is offered instead.
		        	if(PlayerData.continues > 0){
		        		PlayerData.continues--;
		        		gameObject.SetActive(false);
		        		player.Respawn();
		        		PlayerData.Save(null);
		        	}else{
		        	   if(!continueGroup.activeSelf){
		        		  continueSubmit.SetActive(false);
		        		  continueGroup.SetActive(true);
		        	   }
		        	}

		        }else if(go.name == "SubmitScore"){
					
					continueSubmit.SetActive(false);
		        	
					// A missing or Failed token leads to the connect prompt instead of the submit
					// confirmation.
					if(VarBridge.FBToken == null || VarBridge.FBToken == "Failed"){
						if(!connectFBGroup.activeSelf)connectFBGroup.SetActive(true);
					}else{
						if(!submitGroup.activeSelf)submitGroup.SetActive(true);
					}
		        	

		        }else if(go.name == "Submit"){
		        	
		        	// Both code fields are sent as typed, and the reply goes to OnSubmitCode.
		        	if(!submitingGroup.activeSelf){
		        		submitingGroup.SetActive(true);
		        		continueGroup.SetActive(false);
		        	
		        	   // Submit Code
		        	  StartCoroutine(Connection.SubmitCode(enterCodeText1.text,enterCodeText2.text,OnSubmitCode));
		        	}		        	
		        	
		        }else if(go.name == "Yes"){
		        	// Confirming logs in first; OnLoggedIn then sends the score.
		        	if(!submitingGroup.activeSelf){
		        		submitGroup.SetActive(false);
		        		continueSubmit.SetActive(false);
		        		submitingGroup.SetActive(true);
		        		StartCoroutine(Connection.Login(OnLoggedIn));
		        	}
		        }else if(go.name == "No"){
		        	if(!continueSubmit.activeSelf){
			        	connectFBGroup.SetActive(false);
			        	submitGroup.SetActive(false);
			        	continueSubmit.SetActive(true);
		        	}
		        }else if(go.name == "Back"){
		        	if(!continueSubmit.activeSelf){
			        	connectFBGroup.SetActive(false);
			        	submitGroup.SetActive(false);
			        	errorGroup.SetActive(false);
			        	continueSubmit.SetActive(true);
		        	}
		        }else if(go.name == "ConnectWithFB"){
		        	// This only raises the flag; the poll at the top of Update does the rest.
		        	submittingViaFB = true;
		        }else if(go.name == "InputPanel1"){
		        	// A keyboard opens only when none is visible, so the open one keeps writing to the
		        	// field that opened it.
		        	if(!TouchScreenKeyboard.visible){
		        		activeCode = 1;
		        		keyboard =  TouchScreenKeyboard.Open(enterCodeText1.text);
		        	}
		        }else if(go.name == "InputPanel2"){
		        	if(!TouchScreenKeyboard.visible){
		        		activeCode = 2;
		        		keyboard =  TouchScreenKeyboard.Open(enterCodeText2.text);
		        	}
		        }else if(go.name == "Restart"){
		        	inputEnabled = false;
		        	((LevelManager)cam.GetComponent(typeof(LevelManager))).ShowLoadingScreen();
					Application.LoadLevel("Game");
				}
		     }
		}
	}
	
	
	
	/// <summary>
	/// This always ends on the message panel. A reply of "000" adds three continues and saves them,
	/// "400" reports an invalid code, and any other reply shows a connection error.
	/// </summary>
	private void OnSubmitCode(string res){
		submitGroup.SetActive(false);
		continueSubmit.SetActive(false);
		submitingGroup.SetActive(false);
		errorGroup.SetActive(true);
		if(res == "000"){
		   PlayerData.continues +=3;
		   ((TextMesh)errorGroup.transform.FindChild("Text").GetComponent(typeof(TextMesh))).text = "Submission Complete";

		   PlayerData.Save(null);
		}else if(res == "400"){
		   ((TextMesh)errorGroup.transform.FindChild("Text").GetComponent(typeof(TextMesh))).text = "Invalid Transaction Code";
		}else{
		   ((TextMesh)errorGroup.transform.FindChild("Text").GetComponent(typeof(TextMesh))).text = "No Internet Connetion";	
		}
	}
	
	/// <summary>
	/// The callback takes no result, so the same view is restored after every reply.
	/// </summary>
	private void OnSubmitScore(){
		submitGroup.SetActive(false);
		continueSubmit.SetActive(true);
		submitingGroup.SetActive(false);
	}
	
	/// <summary>
	/// Casts a ray from the screen point up to 100 units and returns the hit object, whose name
	/// selects the action; returns null on a miss.
	/// </summary>
	private GameObject GetBtn(Vector2 post){
		if(Physics.Raycast(cam.ScreenPointToRay(post),out rayHit , 100))return rayHit.transform.gameObject;
		else return null;
	}
}
