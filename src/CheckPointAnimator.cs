/*
 * Slides a camera viewport in from the right to show a checkpoint banner, plays a drink animation,
 * then slides the viewport out and disables the object. Show resets the viewport and starts PopIn.
 * PopIn hands off to Drink, and Drink hands off to PopOut; Update runs whichever is current with
 * the frame time.
 */
using UnityEngine;

public class CheckPointAnimator : MonoBehaviour {
	
	[SerializeField] public Camera curSceneCam;
	[SerializeField] public Transform label;
	[SerializeField] public GUIText labelText;
	
	private Animation anim;
	
	private System.Action<float> action;
	
	public void Awake () {
		SetCamX(1);
	}
	
	public void Show(int cp){
		labelText.text = "CHECKPOINT "+cp.ToString();
		gameObject.SetActive(true);
		SetCamX(1);
		action = PopIn;
	}
	
	public void Update(){
		if(action != null) action(Time.deltaTime);
		Vector3 pos = label.position;
		// The label tracks the viewport's left edge, plus 0.1.
		pos.x = curSceneCam.rect.x+0.1f;
		label.position = pos;
	}
	
	public void PopIn(float dT){
		// The viewport moves half its width per second, so going from 1 to the 0.78 stop takes
		// about 0.44 seconds.
		SetCamX(curSceneCam.rect.x - dT*0.5f);
		if(curSceneCam.rect.x <= 0.78f){
			SetCamX(0.78f);
			
			// animate drink
			if(!anim){
			   anim = (Animation) gameObject.GetComponentInChildren(typeof(Animation));
			   // ClampForever holds the last frame, so Drink can wait for normalizedTime to reach
			   // 1.
			   anim["Aliando Drinl Animation"].wrapMode = WrapMode.ClampForever;
			}
	   		anim.Play("Aliando Drinl Animation");
	   		action = Drink;
		}
	}
	
	public void PopOut(float dT){
		SetCamX(curSceneCam.rect.x + dT*0.5f);
		// Once the viewport is fully off screen the object is disabled; action stays PopOut until
		// Show replaces it.
		if(curSceneCam.rect.x > 1)gameObject.SetActive(false);
	}
	
	public void Drink(float dT){
		if(!(anim["Aliando Drinl Animation"].normalizedTime < 1))action = PopOut;
	}
	
	private void SetCamX(float x){
		Rect r = curSceneCam.rect;
		r.x = x;
		curSceneCam.rect = r;
	}
}
