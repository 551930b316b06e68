/*
 * Runs the shop menu scene as a per-frame state machine. The action delegate holds the handler for
 * the current screen, and Update calls it each frame unless the connecting screen is showing.
 * Handlers read clicks by raycasting from the main camera, then change screen by reassigning
 * action and putting the CameraManager into a matching State. Update activates only the groups
 * that belong to the current handler, while the handlers open and close panels by easing their Y
 * scale. Setup waits for PlayerData.Load before GameStart caches text meshes. Network results come
 * back through callbacks passed to Connection coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Random = UnityEngine.Random;
using JsonFx.Json;

/// <summary>
/// Click sounds need an AudioSource on this object, and GameStart needs a ShopItemManager on it;
/// both are fetched with GetComponent.
/// </summary>
[AddComponentMenu("Shop/Shop Manager")]
public class ShopManager: MonoBehaviour
{
	public Transform mainBtns;
	public Transform credits;
	public Transform highScore;
	public Transform weaponBtn, paintBtn, backBtn, optionGroup;
	public Transform weaponGroup, paintGroup, buyYesNo;
	public AudioClip clickSound;
	public GameObject loadingScreen;
	
	public GameObject connectingScreen;
	public GameObject FBConnect;
	public GameObject leaderBoardGroup;
	
	[SerializeField]Transform EnterCodeGroup;
	[SerializeField]TextMesh codeText1, codeText2;
	
	public State shopState;
	/// <summary>
	/// Set to 1 in GameStart. It is eased toward 1.1 on the weapon and paint screens and toward
	/// 0.25 while a confirmation is open.
	/// </summary>
	public float multiplier;
	
	private TextMesh leaderBoardName, leaderBoardScore, leaderBoardRank;
	
	private TextMesh cashText;

	/// <summary>
	/// The current screen's per-frame handler. Update compares it by reference against the handler
	/// methods to decide which groups are active. While it is null, no screen logic runs.
	/// </summary>
	private Action action;
	private RaycastHit rayHit;
	private UnityEngine.Camera cam;
	private GameObject go;
	private CameraManager camManager;
	private TextMesh confirmationText;
	private Transform notEnoughBP;
	private TextMesh nameT, damageT, rofT, heatT;

	private AudioSource audioSource, bikeSound;
	
	/// <summary>
	/// The interpolation factor for every scale lerp, set to deltaTime × 50. At 60 fps it is about
	/// 0.83, so a panel covers 83% of its remaining distance each frame. At 50 fps or lower it
	/// reaches 1, which Mathf.Lerp clamps, so panels snap to their target.
	/// </summary>
	private float dtx5;
	
	 /// <summary>
	 /// Turns every group on before the asynchronous load, so the lookups in GameStart can find
	 /// them. GameObject.Find returns only active objects; GameStart hides the groups again
	 /// afterwards.
	 /// </summary>
	 public void Start()
	{
		mainBtns.gameObject.SetActive(true);
		weaponBtn.gameObject.SetActive(true);
		paintBtn.gameObject.SetActive(true);
		weaponGroup.gameObject.SetActive(true);
		paintGroup.gameObject.SetActive(true);
		backBtn.gameObject.SetActive(true);
		
		loadingScreen.SetActive(true);
		
		optionGroup.gameObject.SetActive(true);
		
		buyYesNo.gameObject.SetActive(true);
		
		leaderBoardGroup.gameObject.SetActive(true);
		
		
		// Restores normal speed, in case the scene was entered with time slowed. It leaves
		// fixedDeltaTime at 0.02.
		Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
		
		audioSource = GetComponent(typeof(AudioSource)) as AudioSource;
        bikeSound = GameObject.Find("AliandoGarage").audio;
		
		// Until the load calls back, action stays null. Update still toggles groups in this time,
		// and it reads camManager only when action is Confirmation.
		PlayerData.Load ( GameStart );
		
		if ( SplashScreen._flurryAgent != null )
			SplashScreen._flurryAgent.logEvent("Player Enter Shop");
	}
	
	/// <summary>
	/// Load callback. It caches the scene's text meshes, collapses the animated panels to zero
	/// height so they can grow in, sets MainUpdate as the first state and hides everything except
	/// the main buttons.
	/// </summary>
	void GameStart ()
	{
		( GetComponent(typeof(ShopItemManager)) as ShopItemManager ).GameStart();
		
		cam = Camera.main;
		camManager = cam.GetComponent(typeof(CameraManager)) as CameraManager;
		
		
		leaderBoardName = ( leaderBoardGroup.transform.FindChild("Name").GetComponent(typeof(TextMesh)) as TextMesh );
		leaderBoardScore = ( leaderBoardGroup.transform.FindChild("Score").GetComponent(typeof(TextMesh)) as TextMesh );
		leaderBoardRank = ( leaderBoardGroup.transform.FindChild("MyRank").GetComponent(typeof(TextMesh)) as TextMesh );
		
		
		(optionGroup.FindChild("SoundBtn/Text").GetComponent(typeof(TextMesh)) as TextMesh).text = "SOUND   " + ((!PlayerData.sound) ? "OFF" : " ON");
        (optionGroup.FindChild("MusicBtn/Text").GetComponent(typeof(TextMesh)) as TextMesh).text = "MUSIC     " + ((!PlayerData.music) ? "OFF" : " ON");
		
		
		confirmationText = buyYesNo.transform.FindChild("ConfirmationText").GetComponent(typeof(TextMesh)) as TextMesh;
		nameT = buyYesNo.transform.FindChild("Name").GetComponent(typeof(TextMesh)) as TextMesh;
		damageT = buyYesNo.transform.FindChild("Damage").GetComponent(typeof(TextMesh)) as TextMesh;
		rofT = buyYesNo.transform.FindChild("RoF").GetComponent(typeof(TextMesh)) as TextMesh;
		heatT = buyYesNo.transform.FindChild("Heat Build Up").GetComponent(typeof(TextMesh)) as TextMesh;
		
		cashText =  GameObject.Find("Cash").GetComponent(typeof(TextMesh)) as TextMesh;
		
		notEnoughBP = weaponGroup.transform.FindChild("NotEnoughBP") as Transform;
		
		// A placeholder only. Update rewrites the text from PlayerData.cash every frame once
		// cashText is set.
		cashText.text = 0 + " BP";
		
		action = MainUpdate;
		
		SetScaleY( buyYesNo, 0 );
		SetScaleY( weaponBtn, 0 );
		SetScaleY( paintBtn, 0 );
		SetScaleY( buyYesNo, 0 );
		SetScaleY( notEnoughBP, 0 );
		multiplier = 1;
		
		loadingScreen.SetActive(false);
		
		mainBtns.gameObject.SetActive(true);
		weaponBtn.gameObject.SetActive(false);
		paintBtn.gameObject.SetActive(false);
		weaponGroup.gameObject.SetActive(false);
		paintGroup.gameObject.SetActive(false);
		backBtn.gameObject.SetActive(false);
		buyYesNo.gameObject.SetActive(false);
		
		connectingScreen.gameObject.SetActive(false);
		
		leaderBoardGroup.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Replaces only the Y component of localScale. This is how every panel here opens and closes.
	/// </summary>
	void SetScaleY ( Transform target, float y ){
		Vector3 scale = target.localScale;
		scale.y = y;
		target.localScale = scale;
	}
	
	/// <summary>
	/// Reads a value from the parsed JSON. A bool gives its own value, and anything else counts as
	/// true when it is non-null. So false gives false, 0 gives true and a missing key gives false.
	/// </summary>
	static bool IsTrue ( object value ){
		if ( value is bool )
			return (bool)value;
		return value != null;
	}
	
	/// <summary>
	/// Collapses both groups to zero height. The handlers then lerp them back toward their targets.
	/// </summary>
	public void  DisableGroups (){
		SetScaleY( this.weaponGroup, 0 );
		SetScaleY( this.paintGroup, 0 );
	}
	
	 /// <summary>
	 /// The handler runs first, and dtx5 is refreshed after it, so each handler uses the previous
	 /// frame's factor.
	 /// </summary>
	 public void Update()
	{
		if ( cashText != null )
			cashText.text = PlayerData.cash + " BP";
		
		if ( action != null && !connectingScreen.activeInHierarchy)
			action();
			
		dtx5 = Time.deltaTime * 50;
		weaponBtn.gameObject.SetActive (action == Customize  );
		paintBtn.gameObject.SetActive (action == Customize );
		// Back shows on sub-screens only. It is hidden on the main and paint screens, while a Yes
		// callback is pending, and during a confirmation raised while the camera is in the weapon
		// state.
		backBtn.gameObject.SetActive ( (onYes == null && action != MainUpdate && !(action == Confirmation && camManager.state == State.weapon ) && action != Paint && action != null) );
		weaponGroup.gameObject.SetActive ( action == Weaponry || action == NotEnoughBP );
		paintGroup.gameObject.SetActive ( action == Paint );
		highScore.gameObject.SetActive ( action == HighScore );
		optionGroup.gameObject.SetActive ( action == Option );
		EnterCodeGroup.gameObject.SetActive ( action == EnterCode );
		// Copies Y into Z, so the weapon group scales in depth as it opens.
		Vector3 groupScale = weaponGroup.localScale;
		groupScale.z = groupScale.y;
		weaponGroup.localScale = groupScale;
		
	}
	/// <summary>
	/// Casts up to 100 units from the camera through the screen point and returns the object hit,
	/// or null when nothing is hit.
	/// </summary>
	GameObject GetBtn ( Vector2 post  ){
		
		if (Physics.Raycast (cam.ScreenPointToRay (post), out rayHit, 100))
			return rayHit.transform.gameObject;
		
		return null;
	}
	
	/// <summary>
	/// Root screen. Each button jumps to its screen, and Escape asks whether to exit the game.
	/// </summary>
	void MainUpdate ()
	{	
		if ( Input.GetKeyDown(KeyCode.Escape) )
		{
			mainBtns.gameObject.SetActive( false );
			// Yes quits the application. No restores the main buttons. Confirmation has already
			// set MainUpdate before calling the No callback, so setting it again here changes
			// nothing.
			ShowConfirmation("EXIT GAME?", null, new ActionCallable( Application.Quit ), new ActionCallable( delegate(){
				mainBtns.gameObject.SetActive( true );
				buyYesNo.gameObject.SetActive( false );	
				action = MainUpdate;
			}));
			
		}
		
			// The name checks are separate ifs rather than else-ifs. The hit object has one name,
			// so at most one branch matches.
			if ( Input.GetMouseButtonDown(0) ){
			
				go = GetBtn(Input.mousePosition);
				if ( go != null ){
					if ( go.name == "CustomizeBtn")
					{
						if ( PlayerData.sound )audioSource.Play();
						camManager.SetState(State.customize);
						action = Customize;
					}
					
					if ( go.name == "OptionBtn")
					{
						if ( PlayerData.sound )audioSource.Play();
						camManager.SetState(State.main);
						action = Option;
					}
					
					if ( go.name == "CreditsBtn")
					{
						if ( PlayerData.sound )audioSource.Play();
						camManager.SetState(State.credits);
						action = Credits;
						SplashScreen._flurryAgent.logEvent("Player View Credits");
					}
					
					if ( go.name == "HighScoreBtn")
					{
						if ( PlayerData.sound )audioSource.Play();
						highScore.gameObject.SetActive(true);
						camManager.SetState(State.highScore);
						loadingScore = false;
						loadedScore = false;
						action = HighScore;
						SplashScreen._flurryAgent.logEvent("Player Check HighScore");
					}
					
					if ( go.name == "EnterCodeBtn")
					{
						if ( PlayerData.sound )audioSource.Play();
						camManager.SetState(State.main);
						action = EnterCode;
						if ( SplashScreen._flurryAgent != null )
							SplashScreen._flurryAgent.logEvent("Player Enter Code");
					}
					
					if ( go.name == "StartBtn")
					{
						if ( PlayerData.sound )audioSource.Play();
						loadingScreen.SetActive(true);
						// The loading screen is switched on first, so it stays visible while the
						// Game scene loads.
						Application.LoadLevel("Game");
				
					}
				}
			}
			
			// The main buttons grow back to full height, and the customize and confirmation panels
			// shrink away.
			SetScaleY( mainBtns, 				Mathf.Lerp( mainBtns.localScale.y ,  1  ,dtx5));
			SetScaleY( weaponBtn, 				Mathf.Lerp( weaponBtn.localScale.y, 0, dtx5));
			SetScaleY( paintBtn, 				Mathf.Lerp( paintBtn.localScale.y ,0,dtx5));
			SetScaleY( buyYesNo, 				Mathf.Lerp( buyYesNo.localScale.y, 0, dtx5));

	}
	
	/// <summary>
	/// Credits only waits for Back or Escape. It also shrinks all other panels, including the
	/// options group it may have been opened from.
	/// </summary>
	void Credits ()
	{	
		if ( Input.GetKeyDown(KeyCode.Escape) )
		{
			if ( PlayerData.sound )audioSource.Play();
			camManager.SetState(State.main);
			action = MainUpdate;
		}
		
			if ( Input.GetMouseButtonDown(0) ){
			
				go = GetBtn(Input.mousePosition);
				if ( go != null ){
					if ( go.name == "BackBtn")
					{
						if ( PlayerData.sound )audioSource.Play();
						camManager.SetState(State.main);
						action = MainUpdate;
					}
						
				}		
			}
			
			SetScaleY( mainBtns, 				Mathf.Lerp( mainBtns.localScale.y ,  0  ,dtx5));
			SetScaleY( weaponBtn, 				Mathf.Lerp( weaponBtn.localScale.y, 0, dtx5));
			SetScaleY( paintBtn, 				Mathf.Lerp( paintBtn.localScale.y ,0,dtx5));
			SetScaleY( buyYesNo, 				Mathf.Lerp( buyYesNo.localScale.y, 0, dtx5));
			SetScaleY( optionGroup, 			Mathf.Lerp(optionGroup.localScale.y, 0, dtx5));
	}
	
	/// <summary>
	/// SubmitCode callback. It closes the connecting screen, which lets Update run handlers again.
	/// "000" grants 3 continues and saves, "400" reports an invalid code, and any other result is
	/// reported as a connection failure. Every outcome opens a confirmation with no callbacks, so
	/// only Back closes it.
	/// </summary>
	void OnSubmit ( string res ){
		connectingScreen.SetActive(false);
		if ( res == "000" ){
			PlayerData.continues += 3;
			ShowConfirmation("Submission Complete", null, null,null);
			PlayerData.Save(null);
		}
		else if ( res == "400" )
		ShowConfirmation("Invalid Transaction Code.", null, null, null);
		else 
		ShowConfirmation("No Internet Connetion\nPlease ensure that you\nare connected to the "
			+"\ninternet to successfully\nsubmit your code",null,null,null);
	}
	
	/// <summary>
	/// Which code field (1 or 2) the on-screen keyboard is currently typing into.
	/// </summary>
	int activeCode;
	string codeString = "Enter Code";
	TouchScreenKeyboard keyboard;
	GameObject lastActiveScreen;
	void EnterCode ()
	{
		if ( Input.GetKeyDown(KeyCode.Escape) )
		{
			if ( PlayerData.sound )audioSource.Play();
			camManager.SetState(State.main);
			action = MainUpdate;
		}
		
		// Copies the keyboard's text into the chosen field every frame, so the field stays current
		// while the user types.
		if ( keyboard != null ){
			codeString = keyboard.text;
			if ( activeCode == 1 )codeText1.text = keyboard.text;
			else if ( activeCode == 2 )codeText2.text = keyboard.text;
		}
		
			if ( Input.GetMouseButtonDown(0) ){
			
				go = GetBtn(Input.mousePosition);
				if ( go != null ){
					if ( go.name == "BackBtn")
					{
						if ( PlayerData.sound )audioSource.Play();
						camManager.SetState(State.main);
						action = MainUpdate;
					}
					if ( go.name == "SubmitBtn")
					{
						if ( PlayerData.sound )audioSource.Play();
						EnterCodeGroup.gameObject.SetActive(false);
						connectingScreen.SetActive(true);
						// Clearing action, together with the connecting screen, stops input until
						// OnSubmit opens its message.
						action = null;
						lastActiveScreen = EnterCodeGroup.gameObject;
						StartCoroutine( Connection.SubmitCode(codeText1.text, codeText2.text,OnSubmit) );
					}
					if ( go.name == "InputCodePanel1")
					{
						if ( PlayerData.sound )audioSource.Play();
						camManager.SetState(State.main);
						// A keyboard opens only when none is visible, so a second tap cannot
						// switch fields mid-entry.
						if ( !TouchScreenKeyboard.visible ){
							activeCode = 1;
							keyboard = TouchScreenKeyboard.Open( codeText1.text );
						}
					}
					
					if ( go.name == "InputCodePanel2")
					{
						if ( PlayerData.sound )audioSource.Play();
						camManager.SetState(State.main);
						if ( !TouchScreenKeyboard.visible ){
							activeCode = 2;
							keyboard = TouchScreenKeyboard.Open( codeText2.text );
						}
					}

				}		
			}
			
			SetScaleY( mainBtns, 				Mathf.Lerp( mainBtns.localScale.y ,  0  ,dtx5));
			SetScaleY( weaponBtn, 				Mathf.Lerp( weaponBtn.localScale.y, 0, dtx5));
			SetScaleY( paintBtn, 				Mathf.Lerp( paintBtn.localScale.y ,0,dtx5));
			SetScaleY( buyYesNo, 				Mathf.Lerp( buyYesNo.localScale.y, 0, dtx5));
			SetScaleY( optionGroup, 			Mathf.Lerp(optionGroup.localScale.y, 0, dtx5));
	}
	
	/// <summary>
	/// loadingScore blocks HighScore from logging in again while a request is running or after a
	/// board has loaded. Opening the high score screen resets both flags.
	/// </summary>
	bool loadingScore;
	bool loadedScore;
	/// <summary>
	/// Login callback. When Connection.myScore carries no "error" entry, it loads the top board
	/// (-1). Otherwise it closes the connecting screen and shows the error's message, or the
	/// connection text if the login failed.
	/// </summary>
	void OnLoggedIn ( bool success ){
		if ( success ){
			
			if ( Connection.myScore["error"] == null ){
				StartCoroutine( Connection.LoadScore(-1, HighScoreLoaded) );
			}else{
				connectingScreen.SetActive(false);
				ShowConfirmation((Connection.myScore["error"] as IDictionary)["message"] as string ,null,null,null);
			}
			
		}else{
			connectingScreen.SetActive(false);
			ShowConfirmation("No Internet Connetion\nPlease ensure that you\nare connected to the "
			+"\ninternet to successfully\nsubmit your code",null,null,null);
		}
	}
	
	/// <summary>
	/// Fills the name and score columns. Each row takes four lines so the two columns stay aligned.
	/// A positive id names the checkpoint, and -1 is the top board.
	/// </summary>
	void HighScoreLoaded ( IDictionary _highScore, int id ){
		
		camManager.SetState(State.highScore);
		FBConnect.SetActive(false);
		leaderBoardGroup.SetActive(true);
		connectingScreen.SetActive(false);
		// Setting loadingScore keeps HighScore from starting another login while the board is
		// shown.
		loadingScore = true;
		leaderBoardName.text = string.Empty;
		leaderBoardScore.text = string.Empty;
		
		int i = 0;
		// When the response has an error, four placeholder rows are shown with zero scores.
		if ( IsTrue(_highScore["error"]) ){
			for ( i = 0; i < 4; i ++ ){
				leaderBoardName.text = leaderBoardName.text + "N/A" + "\n\n\n\n";
				leaderBoardScore.text = leaderBoardScore.text + "CHECKPOINT " + 0 + "\n";
				leaderBoardScore.text = leaderBoardScore.text + "SCORE " + 0 + "\n\n\n";
			}
				
		}else{
			print(_highScore["leaderboards"]);
			IList leaderBoard = _highScore["leaderboards"] as IList;
			// Ranks up to 99 are shown as numbers, and larger ranks show "--".
			if ( int.Parse(_highScore["rank"].ToString()) <= 99 )
				leaderBoardRank.text = _highScore["rank"].ToString();
			else
				leaderBoardRank.text = "--";
			// Up to the first three entries are shown; a shorter board shows the rows it has.
			for ( i = 0; i < 3 && i < leaderBoard.Count; i ++ ){
				// Each name adds four newlines. For id ≥ 0 the score side adds "CHECKPOINT n\n"
				// plus "SCORE x\n\n\n", which is 4 newlines. With id -1 the checkpoint line is
				// missing, so an extra "\n" at the end of the row supplies the fourth.
				leaderBoardName.text = leaderBoardName.text + (leaderBoard[i] as IDictionary)["facebook_name"] + "\n\n\n\n";
				if ( id >= 0 )
					leaderBoardScore.text = leaderBoardScore.text + "CHECKPOINT " + id + "\n";
				if ( (leaderBoard[i] as IDictionary)["highscore"] != null)
				leaderBoardScore.text = leaderBoardScore.text + "SCORE " + (leaderBoard[i] as IDictionary)["highscore"] + "\n\n\n";
				if ( (leaderBoard[i] as IDictionary)["score"] != null)
				leaderBoardScore.text = leaderBoardScore.text + "SCORE " + (leaderBoard[i] as IDictionary)["score"] + "\n\n\n";
				
				
				if ( id < 0 ) leaderBoardScore.text += "\n";
			}
			
			// Turns the checkpoint number into a zero-based index. For example, Button3 gives 3,
			// which becomes 2; the label shows id + 1 = 3, and entry 2 is read. For Top3, -1
			// becomes -2.
			id -= 1;
			leaderBoardName.text += "YOU";
			
			// From here on, the list is the player's own results from myScore, not the board just
			// loaded.
			leaderBoard = Connection.myScore["leaderboards"] as IList;

			
			// CHECKPOINT 
			leaderBoardScore.text += "CHECKPOINT " + (( id < 0 ) ? leaderBoard.Count : id + 1 ) + "\n";
			
			// If the index is past the end, or the list is empty, the score shows 0. On the top
			// board the score comes from myScore["highscore"].
			if ( leaderBoard.Count > 0 ){
				IDictionary myResult = null;
				if ( id >= 0 ){
					if ( id < leaderBoard.Count){
						myResult = leaderBoard[id] as IDictionary;
						if ( IsTrue((myResult as IDictionary)["highscore"]))
							leaderBoardScore.text += "SCORE " + (myResult as IDictionary)["highscore"];
						if ( IsTrue((myResult as IDictionary)["score"]))
							leaderBoardScore.text += "SCORE " + (myResult as IDictionary)["score"];
					}else
						leaderBoardScore.text += "SCORE 0";
				}else{
					myResult = leaderBoard[ leaderBoard.Count - 1] as IDictionary;
					leaderBoardScore.text += "SCORE " + Connection.myScore["highscore"];
				}
		
			}else{
				leaderBoardScore.text += "SCORE 0";
			}
		}
		
		action = HighScore;
	}

	/// <summary>
	/// Manages the login flow as well as input. Without a token, the social-login prompt shows.
	/// With the token "Failed", the token is cleared and the menu returns to main. Otherwise a
	/// login starts once.
	/// </summary>
	void HighScore (){
		
		if ( VarBridge.FBToken == null ){
			FBConnect.SetActive(true);
			leaderBoardGroup.SetActive(false);
		}else if ( VarBridge.FBToken == "Failed" ){
			VarBridge.FBToken = null;
			
			camManager.SetState(State.main);
			action = MainUpdate;
		}else if ( !loadedScore && !loadingScore ){
			FBConnect.SetActive(false);
			leaderBoardGroup.SetActive(false);
			connectingScreen.SetActive(true);
			loadingScore = true;
			StartCoroutine(Connection.Login(OnLoggedIn));
		}

		if ( Input.GetKeyDown(KeyCode.Escape) )
		{
			if ( PlayerData.sound )audioSource.Play();
			camManager.SetState(State.main);
			action = MainUpdate;
		}
		
			if ( Input.GetMouseButtonDown(0) ){
			
				go = GetBtn(Input.mousePosition);
				if ( go != null ){
					if ( go.name == "BackBtn")
					{
						if ( PlayerData.sound )audioSource.Play();
						camManager.SetState(State.main);
						action = MainUpdate;
					}
					// Buttons 1 to 6 load the board for that checkpoint, and Top3 loads -1. Each
					// sets loadingScore so the automatic login stays off until HighScoreLoaded
					// runs.
					if ( go.name == "Button1" )
					{
						if ( PlayerData.sound )audioSource.Play();
						leaderBoardGroup.SetActive(false);
						connectingScreen.SetActive(true);
						loadingScore = true;
						loadedScore = false;
						StartCoroutine(Connection.LoadScore(1, HighScoreLoaded));	
					}
					
					if ( go.name == "Button2" )
					{
						if ( PlayerData.sound )audioSource.Play();
						leaderBoardGroup.SetActive(false);
						connectingScreen.SetActive(true);
						loadingScore = true;
						loadedScore = false;
						StartCoroutine(Connection.LoadScore(2 , HighScoreLoaded));	
						
					}
					
					if ( go.name == "Button3" )
					{
						if ( PlayerData.sound )audioSource.Play();
						leaderBoardGroup.SetActive(false);
						connectingScreen.SetActive(true);
						loadingScore = true;
						loadedScore = false;
						StartCoroutine(Connection.LoadScore(3, HighScoreLoaded));	
					}
					
					if ( go.name == "Button4" )
					{
						if ( PlayerData.sound )audioSource.Play();
						leaderBoardGroup.SetActive(false);
						connectingScreen.SetActive(true);
						loadingScore = true;
						loadedScore = false;
						StartCoroutine(Connection.LoadScore(4, HighScoreLoaded));	
					}
					
					if ( go.name == "Button5" )
					{
						if ( PlayerData.sound )audioSource.Play();
						leaderBoardGroup.SetActive(false);
						connectingScreen.SetActive(true);
						loadingScore = true;
						loadedScore = false;
						StartCoroutine(Connection.LoadScore(5, HighScoreLoaded));	
					}
					
					if ( go.name == "Button6" )
					{
						if ( PlayerData.sound )audioSource.Play();
						leaderBoardGroup.SetActive(false);
						connectingScreen.SetActive(true);
						loadingScore = true;
						loadedScore = false;
						StartCoroutine(Connection.LoadScore(6, HighScoreLoaded));	
					}
					
					if ( go.name == "Top3" )
					{
						if ( PlayerData.sound )audioSource.Play();
						leaderBoardGroup.SetActive(false);
						connectingScreen.SetActive(true);
						loadingScore = true;
						loadedScore = false;
						StartCoroutine(Connection.LoadScore(-1, HighScoreLoaded));	
					}
				}
			}
			
			SetScaleY( mainBtns, 				Mathf.Lerp( mainBtns.localScale.y ,  0  ,dtx5));
			SetScaleY( weaponBtn, 				Mathf.Lerp( weaponBtn.localScale.y, 0, dtx5));
			SetScaleY( paintBtn, 				Mathf.Lerp( paintBtn.localScale.y ,0,dtx5));
			SetScaleY( buyYesNo, 				Mathf.Lerp( buyYesNo.localScale.y, 0, dtx5));
			SetScaleY( optionGroup, 			Mathf.Lerp(optionGroup.localScale.y, 0, dtx5));
	}
	
	/// <summary>
	/// Grows the weapon and paint buttons toward a height of 0.35 and closes every other group.
	/// </summary>
	void Customize ()
	{	
		SetScaleY( mainBtns, 				Mathf.Lerp( mainBtns.localScale.y ,  0  ,dtx5));
		SetScaleY( weaponBtn, 				Mathf.Lerp( weaponBtn.localScale.y, 0.35f, dtx5));
		SetScaleY( paintBtn, 				Mathf.Lerp( paintBtn.localScale.y ,0.35f,dtx5));
		SetScaleY( weaponGroup,			Mathf.Lerp( weaponGroup.localScale.y, 0, dtx5));
		SetScaleY( paintGroup,				Mathf.Lerp( paintGroup.localScale.y,0, dtx5));
		SetScaleY( optionGroup,			Mathf.Lerp(optionGroup.localScale.y, 0, dtx5));
		
		if ( Input.GetKeyDown(KeyCode.Escape) )
		{
			if ( PlayerData.sound )audioSource.Play();
			camManager.SetState(State.main);
			action = MainUpdate;
		}
		
		
			if ( Input.GetMouseButtonDown(0) ){
			
				go = GetBtn(Input.mousePosition);
				if ( go != null ){
					if ( go.name == "BackBtn")
					{
						if ( PlayerData.sound )audioSource.Play();
						camManager.SetState(State.main);
						action = MainUpdate;
					}
					
					// Clicks count only once the button reaches 0.199. At 60 fps one lerp from 0
					// already gives about 0.29. At 120 fps (factor about 0.42) it takes two
					// frames: 0.146, then 0.231.
					if ( go.name == "WeaponBtn" && weaponBtn.localScale.y >= 0.199f )
					{
						if ( PlayerData.sound )audioSource.Play();
						camManager.SetState(State.weapon);
						// The target group is reset to zero height, so it grows in from nothing.
						SetScaleY( weaponGroup, 0 );
						action = Weaponry;
						shopState = State.weapon;
					}
					
					if ( go.name == "PaintBtn" && paintBtn.localScale.y >= 0.199f )
					{
						if ( PlayerData.sound )audioSource.Play();
						camManager.SetState(State.paint);
						SetScaleY( paintGroup, 0 );
						action = Paint;
						shopState = State.paint;
					}
				}			
			}
			
			
	}
	
	/// <summary>
	/// Grows the options group to full height while collapsing the others. Sound and music toggles
	/// also update their labels.
	/// </summary>
	void Option () {
		SetScaleY( mainBtns, 				Mathf.Lerp( mainBtns.localScale.y ,  0  ,dtx5));
		SetScaleY( weaponGroup, Mathf.Lerp( weaponGroup.localScale.y, 0 ,dtx5));
		SetScaleY( weaponBtn, Mathf.Lerp( weaponBtn.localScale.y, 0, dtx5));
		SetScaleY( paintBtn, Mathf.Lerp( paintBtn.localScale.y ,0,dtx5));
		SetScaleY( paintGroup,				Mathf.Lerp( paintGroup.localScale.y,0, dtx5));
		SetScaleY( optionGroup,			Mathf.Lerp(optionGroup.localScale.y, 1 , dtx5));
		
		if ( Input.GetKeyDown(KeyCode.Escape) )
		{
			if ( PlayerData.sound )audioSource.Play();
			camManager.SetState(State.main);
			action = MainUpdate;
		}
		
		
		if ( Input.GetMouseButtonDown(0) ){
			
			go = GetBtn(Input.mousePosition);
			if ( go != null ){
				if ( go.name == "BackBtn")
				{
					if ( PlayerData.sound )audioSource.Play();
					camManager.SetState(State.main);
					action = MainUpdate;
				}
				
				if ( go.name == "SoundBtn")
				{
					// The click plays under the old setting. Turning sound off still clicks, and
					// turning it on is silent. The garage sound's volume follows the new setting.
					if ( PlayerData.sound )audioSource.Play();
					PlayerData.sound = !PlayerData.sound;
					if ( SplashScreen._flurryAgent != null )
						SplashScreen._flurryAgent.logEvent((!PlayerData.sound) ? "SOUND OFF" : "SOUND ON" );
					(go.GetComponentInChildren(typeof(TextMesh)) as TextMesh).text = "SOUND   " + ((!PlayerData.sound) ? "OFF" : " ON");
                    if (PlayerData.sound) bikeSound.volume = 1;
                    else bikeSound.volume = 0;
				}
				
				if ( go.name == "CreditsBtn")
				{
					if ( PlayerData.sound )audioSource.Play();
					camManager.SetState(State.credits);
					action = Credits;
				}
				
				if ( go.name == "MusicBtn")
				{
					if ( PlayerData.sound )audioSource.Play();
					PlayerData.music = !PlayerData.music;
					if ( SplashScreen._flurryAgent != null )
						SplashScreen._flurryAgent.logEvent((!PlayerData.music) ? "MUSIC OFF" : "MUSIC ON" );
					if ( PlayerData.music ) GameObject.Find("CamTarget").audio.Play();
					else GameObject.Find("CamTarget").audio.Stop();
					
					(go.GetComponentInChildren(typeof(TextMesh)) as TextMesh).text = "MUSIC     " + ((!PlayerData.music) ? "OFF" : " ON");
				}
			}			
		}
		
	}
	
	/// <summary>
	/// Back and Escape return to the customize screen, and Weapon switches directly to weapons.
	/// Clicks on a ClothSlot are forwarded to that slot.
	/// </summary>
	void Paint ()
	{
		if ( Input.GetKeyDown(KeyCode.Escape) )
		{
			if ( PlayerData.sound )audioSource.Play();
			camManager.SetState(State.customize);
			shopState = State.customize;
			action = Customize;
		}
		
		if ( Input.GetMouseButtonDown(0) ){
			
			go = GetBtn(Input.mousePosition);
			if ( go != null ){
				if ( go.name == "BackBtn" )
				{		
					if ( PlayerData.sound )audioSource.Play();
					camManager.SetState(State.customize);
					shopState = State.customize;
					action = Customize;
				}
				
				if ( go.name == "WeaponBtn")
				{
					if ( PlayerData.sound )audioSource.Play();
					camManager.SetState(State.weapon);
					shopState = State.weapon;
					action = Weaponry;
				}
				
				if ( go.GetComponent(typeof(ClothSlot)) as ClothSlot != null )
				{
					if ( PlayerData.sound )audioSource.Play();
					(go.GetComponent(typeof(ClothSlot)) as ClothSlot).Clicked();
				}
			}
			
		}
		
		
		SetScaleY( weaponBtn, 			Mathf.Lerp( weaponBtn.localScale.y, 0, dtx5));
		SetScaleY( paintBtn, 			Mathf.Lerp( paintBtn.localScale.y ,0,dtx5));
		SetScaleY( weaponGroup,		Mathf.Lerp( weaponGroup.localScale.y, 0 ,dtx5));
		SetScaleY( paintGroup,			Mathf.Lerp( paintGroup.localScale.y, 1 , dtx5));
		SetScaleY( optionGroup,		Mathf.Lerp(optionGroup.localScale.y, 1, dtx5));
		SetScaleY( buyYesNo, 			Mathf.Lerp( buyYesNo.localScale.y, 0, dtx5));
		multiplier = Mathf.Lerp (multiplier, 1.1f, dtx5);
		
		// Keeps the paint group's height at 1 or below.
		if ( paintGroup.localScale.y > 1 )
		SetScaleY( paintGroup, 1 );
		
	}
	
	/// <summary>
	/// Clicks on a GunSlot are forwarded to that slot. Back, Escape and Paint change screen. The
	/// group grows to full height, and any not-enough-BP notice shrinks away.
	/// </summary>
	void Weaponry (){	
		
		if ( Input.GetMouseButtonDown(0) ){
			
			go = GetBtn(Input.mousePosition);
			if ( go != null ){
				
				if ( go.GetComponent(typeof(GunSlot)) as GunSlot != null )
				{
					if ( PlayerData.sound )audioSource.Play();
					
					(go.GetComponent(typeof(GunSlot)) as GunSlot).Clicked();
				}
				
			}
			
		}
		
		if ( Input.GetKeyDown(KeyCode.Escape) )
		{
			if ( PlayerData.sound )audioSource.Play();
			camManager.SetState(State.customize);
			shopState = State.customize;
			action = Customize;
		}
		
		if ( Input.GetMouseButtonDown(0) ){
			
			go = GetBtn(Input.mousePosition);
			if ( go != null ){
				if ( go.name == "BackBtn" || Input.GetKeyDown(KeyCode.Escape) )
				{
					if ( PlayerData.sound )audioSource.Play();
					camManager.SetState(State.customize);
					shopState = State.customize;
					action = Customize;
				}
				
				if ( go.name == "PaintBtn" )
				{
					if ( PlayerData.sound )audioSource.Play();
					camManager.SetState(State.paint);
					shopState = State.paint;
					action = Paint;
				}
				
			}
			
		}
	
		SetScaleY( notEnoughBP, 		Mathf.Lerp( notEnoughBP.localScale.y, 0, dtx5));
		SetScaleY( weaponBtn, 			Mathf.Lerp( weaponBtn.localScale.y, 0, dtx5));
		SetScaleY( paintBtn, 			Mathf.Lerp( paintBtn.localScale.y ,0,dtx5));
		SetScaleY( weaponGroup,		Mathf.Lerp( weaponGroup.localScale.y, 1 ,dtx5));
		SetScaleY( buyYesNo, 			Mathf.Lerp( buyYesNo.localScale.y, 0, dtx5));
		multiplier = Mathf.Lerp (multiplier, 1.1f, dtx5);
		
		if ( weaponGroup.localScale.y > 1 )
		SetScaleY( weaponGroup, 1 );
	}

	/// <summary>
	/// Callbacks for the open confirmation. Confirmation clears both after either button. While
	/// onYes is set, Back stays hidden.
	/// </summary>
	Boo.Lang.ICallable onYes, onNo;
	
	/// <summary>
	/// Opens the confirmation state with the given text. Gun stats appear only when a gun is
	/// passed.
	/// </summary>
	public void ShowConfirmation(string text, Gun gun, Boo.Lang.ICallable _onYes, Boo.Lang.ICallable _onNo){
		buyYesNo.gameObject.SetActive(true);
		action = Confirmation;
		confirmationText.text = text;
		nameT.gameObject.SetActive ( gun != null );
		damageT.gameObject.SetActive ( gun != null );
		rofT.gameObject.SetActive ( gun != null );
		heatT.gameObject.SetActive ( gun != null );
		// Both Yes and No appear only when a Yes callback is given. Without one, the prompt is a
		// message that Back closes.
		buyYesNo.FindChild("Yes").gameObject.SetActive(_onYes != null);
		buyYesNo.FindChild("No").gameObject.SetActive(_onYes != null);
		// Uses Unity's object truth test, so a destroyed Gun counts as absent.
		if ( gun )
		{
			nameT.text = gun._name;
			damageT.text = "DAMAGE        :" + gun.damage;
			rofT.text = "RATE OF FIRE  :" + gun.RoF;
			heatT.text = "HEAT BUILD UP :" + gun.heat;
		}
		
		onYes = _onYes;
		onNo = _onNo;
	}
	
	/// <summary>
	/// Hides the confirmation panel and grows the notice. Once the notice passes half height, a new
	/// press closes it and returns to weapons.
	/// </summary>
	void NotEnoughBP (){
		SetScaleY( buyYesNo, 			Mathf.Lerp( buyYesNo.localScale.y, 0, dtx5));
		buyYesNo.gameObject.SetActive(false);
		SetScaleY( notEnoughBP,		Mathf.Lerp( notEnoughBP.localScale.y, 1 ,dtx5));
		if ( notEnoughBP.localScale.y > 0.5f && Input.GetMouseButtonDown(0) )
		{
			notEnoughBP.gameObject.SetActive(false);
			action = Weaponry;
		}
	}
	
	public void ShowNotEnoughBP()
	{
		notEnoughBP.gameObject.SetActive(true);
		
		action = NotEnoughBP;
	}
	
	/// <summary>
	/// Acts on mouse release. Whichever button is pressed, the screen afterwards depends on the
	/// camera state: weapons if it is in weapon state, otherwise main.
	/// </summary>
	public void Confirmation (){
		
		multiplier = Mathf.Lerp(multiplier, 0.25f, dtx5);
		
		if ( Input.GetMouseButtonUp(0) ){
			
			go = GetBtn(Input.mousePosition);
			if ( go != null ){
				if ( go.name == "Yes"){
					if ( PlayerData.sound )audioSource.Play();
					action = Weaponry;
					buyYesNo.gameObject.SetActive(false);
					if ( camManager.state == State.weapon ){
						camManager.SetState(State.weapon);
						action = Weaponry;
					}else{
						camManager.SetState(State.main);
						action = MainUpdate;
					}
					// The Yes callback runs once the next state is picked, so a prompt that it
					// opens, such as the not-enough-BP warning, stays.
					if ( onYes != null) onYes.Call(new object[0]);
					// Both callbacks are cleared so a stale one cannot fire on a later prompt.
					onYes = null;
					onNo = null;
				}
				
				if ( go.name == "No" || go.name == "BackBtn" ){
					buyYesNo.gameObject.SetActive(false);
					if ( PlayerData.sound )audioSource.Play();
					if ( camManager.state == State.weapon ){
						camManager.SetState(State.weapon);
						action =  Weaponry;
					}else{
						camManager.SetState(State.main);
						action =  MainUpdate;
					}
					
					if ( onNo != null ) onNo.Call(new object[0]);
					onNo = null;
					onYes = null;
				}
			}
			
		}
		
		SetScaleY( buyYesNo, 			Mathf.Lerp( buyYesNo.localScale.y, 1, dtx5));
		SetScaleY( notEnoughBP,		Mathf.Lerp( notEnoughBP.localScale.y, 0 ,dtx5));

	}
	
	 /// <summary>
	 /// Ends the analytics session when the app is paused and starts a new one when it resumes.
	 /// </summary>
	 public void OnApplicationPause(bool paws)
	{
		if ( !paws ) 
			SplashScreen._flurryAgent.onStartSession( "YOUR_FLURRY_API_KEY" );
        else
            SplashScreen._flurryAgent.onEndSession();
	}
	
	 public void OnApplicationQuit()
	{
		SplashScreen._flurryAgent.onEndSession();
	}
	
	/// <summary>
	/// Wraps a plain Action so it can be passed where ShowConfirmation expects a Boo ICallable.
	/// </summary>
	public class ActionCallable : Boo.Lang.ICallable
	{
		readonly Action callback;
		
		public ActionCallable ( Action callback ){
			this.callback = callback;
		}
		
		/// <summary>
		/// Ignores the arguments, runs the action and returns null.
		/// </summary>
		public object Call ( object[] args ){
			callback();
			return null;
		}
	}
}
