/*
 * Runs the startup sequence as a timer-driven state machine in status. The splash fades in, holds,
 * and fades out. The title screen then fades in, and a coroutine fetches text for the running
 * banner. The title slides in from the right and waits for a click. After the click the screen
 * fades out and the Shop scene loads. Start also creates the shared analytics agent that the shop
 * code logs events to.
 */
using System;
using UnityEngine;

[Serializable]
public class SplashScreen : MonoBehaviour
{
    [SerializeField]
    private GUITexture splashScreen;
    [SerializeField]
    private GUITexture titleScreen;
    [SerializeField]
    private RunningText runningText;
    [SerializeField]
    private Transform title;
    private float timer = 0f;
    private int status = 0;

    [NonSerialized]
    public static FlurryAgent _flurryAgent; // Create a 'FlurryAgent' Object

    // Use this for initialization
	public virtual void  Start ()
	{
        int newAlpha = 0; //0 = invisible
        Color color = this.splashScreen.color;
        color.a = (float)newAlpha;
		this.splashScreen.color = color;
        // Keeps the splash proportions designed for 800×600. For example, 1280×720 gives 1.2/1.6 =
        // 0.75 on x.
        float scale = Screen.height / 600f / (Screen.width / 800f);
        var scaleVal = splashScreen.transform.localScale;
        scaleVal.x = scale;
        splashScreen.transform.localScale = scaleVal;
		
		this.titleScreen.gameObject.SetActive(false);

        _flurryAgent = new FlurryAgent(); 
        // The session has to start before any logEvent call.
        _flurryAgent.onStartSession("YOUR_FLURRY_API_KEY");
        _flurryAgent.logEvent("Application is Started"); 
        _flurryAgent.onPageView(); //Call when change page
	}
	
	// Update is called once per frame
	public virtual void  Update ()
	{
        // The timer runs in seconds: 0.5 s fades and a 3 s hold.
        this.timer += Time.deltaTime;
		if (this.status == 0)
		{
			// Alpha reaches 1 at 0.5 s.
			float newAlpha = this.timer * 2;
	        Color color = this.splashScreen.color;
			color.a = newAlpha;
			this.splashScreen.color = color;
			if (this.timer > 0.5f)
			{
				this.timer = 0;
				this.status = 1;
			}
		}
		else if (this.status == 1)
		{
			if (this.timer > 3)
			{
				this.timer = 0;
				this.status = 2;
			}
		}
		else if (this.status == 2)
		{
			float newAlpha = 1 - this.timer * 2;
	        Color color = this.splashScreen.color;
			color.a = newAlpha;
			this.splashScreen.color = color;
			if (this.timer > 0.5f)
			{
				this.timer = 0;
				this.status = 3;
				// The title starts off-screen to the right at x 2.2, and status 4 slides it in.
				float valToSet = 2.2f;
				Vector3 newVec3 = this.title.localPosition;
				newVec3.x = valToSet;
				this.title.localPosition = newVec3;
				
				this.titleScreen.gameObject.SetActive(true);
				this.splashScreen.gameObject.SetActive(false);
			}
		}
		else if (this.status == 3)
		{
			float newAlpha = this.timer * 2;
	        Color color = this.titleScreen.color;
			color.a = newAlpha;
			this.titleScreen.color = color;
			// The banner text copies the title screen alpha so that both fade together.
			float newRunningTextAlpha = this.titleScreen.color.a;
	        Color colorRunningText = this.runningText.guiText.color;
			colorRunningText.a = newRunningTextAlpha;
			this.runningText.guiText.color = colorRunningText;
			if (this.timer > 0.5f)
			{
				this.timer = 0;
				this.status = 4;

                // Starts once, on the frame the status changes. The result string goes into the
                // banner.
                StartCoroutine(Connection.GetInfo(new Connection.OnFinished(res => this.runningText.SetText(res))));
			}
		}
		else if (this.status == 4)
		{
			// Holding the timer at zero means the fade in status 5 starts from full alpha.
			this.timer = 0;
			// The title moves left at 10 units per second, so it travels from 2.2 to 0.2 in about
			// 0.2 s.
			float valToSet = this.title.localPosition.x - Time.deltaTime * 10;
			Vector3 newVec3 = this.title.localPosition;
			newVec3.x = valToSet;
			this.title.localPosition = newVec3;

            if (this.title.localPosition.x < 0.2f) this.title.localPosition = new Vector3(0.2f, this.title.localPosition.y, this.title.localPosition.z);
			
			// A click is accepted even before the title has finished sliding.
			if (Input.GetMouseButtonUp(0)) this.status = 5;
		}
		else if (this.status == 5)
		{
			 float newAlpha = 1 - this.timer * 2;
	         Color color = this.titleScreen.color;
			 color.a = newAlpha;
			 this.titleScreen.color = color;
	         float newTitleAlpha = this.titleScreen.color.a;
	         Color colorTitle = this.title.guiTexture.color;
			 colorTitle.a = newTitleAlpha;
			 this.title.guiTexture.color = colorTitle;
	         float newRunningTextAlpha = this.titleScreen.color.a;
	         Color colorRunningText = this.runningText.guiText.color;
			 colorRunningText.a = newRunningTextAlpha;
			 this.runningText.guiText.color = colorRunningText;
			 // The scene loads after 0.5 s, when alpha has reached 0.
			 if (this.timer > 0.5f) Application.LoadLevel("Shop");
		}
	}
}
