/*
 * Turns a GUITexture into a screen button. Start sizes and centers it against an 800x480 reference
 * layout. Update sets clicked for the frame a press is handled, then either opens a share page in
 * the browser or shows one linked object and hides another.
 */
using UnityEngine;

public class Button : MonoBehaviour {
	
	private Player player;
	public float height = 64;
	public float width = 128;
	
	public GameObject somethingToShow ;
	
	public GameObject somethingToHide ;
	
	public bool clicked = false;
	
	public System.Action<bool> callBack ;
	

	// Use this for initialization
	public void Start () {
		
		Rect inset = guiTexture.pixelInset;
		if(height > 0 && width > 0){
	       // The size is scaled from an 800x480 reference, so a width of 128 on a 1600-wide screen
	       // gives 128*1600/800 = 256 pixels.
	       inset.width = (width*Screen.width/800);
	       inset.height = (height*Screen.height/480);
		}else{
	       // When no positive size is set, the transform's x scale drives both the width and the
	       // height.
	       inset.width = (transform.localScale.x*Screen.width/800);
	       inset.height = (transform.localScale.x*Screen.height/480);
		}
		
		// Negative half-size offsets center the texture on its position.
		inset.x = -inset.width*0.5f;
		inset.y = -inset.height*0.5f;
		guiTexture.pixelInset = inset;
		
		GameObject p = GameObject.FindGameObjectWithTag("Player");
		if(p)player = (Player)p.GetComponent(typeof(Player));
		
	}
	
	// Update is called once per frame
	public void Update () {
		// clicked stays true only for the frame the press is handled.
		clicked = false;
        // Continues only if the first touch lies on the texture or the mouse button went down over
        // it. touchCount is checked first, so GetTouch(0) is never reached when there are no
        // touches.
        if ((Input.touchCount<=0 || !guiTexture.HitTest(new Vector3(Input.GetTouch(0).position.x,Input.GetTouch(0).position.y)))
        	 && (!Input.GetMouseButtonDown(0) || !guiTexture.HitTest(new Vector3(Input.mousePosition.x,Input.mousePosition.y))))return;
        	 
        // A touch acts only in its Ended phase, on release, while a mouse press acts on
        // button-down.
        if((Input.touchCount > 0 && Input.touches[0].phase != TouchPhase.Ended))return;
        
        clicked = true;
        string n = gameObject.name;
        
        // The FBShare button opens a share page; every other button toggles its optional targets.
        if(n=="FBShare"){
			Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=https://play.google.com/store/apps/details?id=com.example.quizgame");
        }else{
	        if(somethingToShow)somethingToShow.SetActive(true);
	        if(somethingToHide)somethingToHide.SetActive(false);
        }
      
	}
}
