/*
 * Scrolls a string through a fixed-width GUIText window as a marquee, advancing one character
 * every delay seconds. SetText restarts the cycle, and disabling the object stops it.
 */
using UnityEngine;

public class RunningText : MonoBehaviour {
	
	[SerializeField] private int textLength = 30;
	[SerializeField] private float delay = 0.5f;
	
	private string text ;
	private GUIText gText;
	private int charret, i;
	
	
	// Use this for initialization
	public virtual void Start () {
		gText = guiText;
	}
	
	public virtual void SetText(string _text){
		
		text = _text;
		// At -textLength the window starts blank and stays blank until charret passes 0, so the
		// text enters from the right.
		charret = -textLength;
		if(IsInvoking("Running")) CancelInvoke("Running");
		InvokeRepeating("Running", 0, delay);
	}
	
	public void OnDisable(){
		if(IsInvoking("Running")) CancelInvoke("Running");
	}
	
	
	public void Running(){
		gText.text = string.Empty;
		for(i=0;i<textLength;i++){
			// Column i shows text[charret+i-textLength] when that index falls within the text, and
			// a space otherwise. With a width of 30 and charret 1, only column 29 shows text[0].
			if(i < textLength-charret || charret+i-textLength >= text.Length)gText.text += " ";
			else gText.text += text[charret+i-textLength];
		}
		charret++;
		// Once the last character has left the window it is blank again, and the cycle restarts.
		if(charret > text.Length+textLength)charret = -textLength;
	}
}
