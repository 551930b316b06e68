/*
 * Keeps the camera behind and above a target and also drives game time. Pause stops time, slow
 * motion eases it toward 0.2, and music volume and the physics step follow the time scale.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Smooth Follow")]


[System.Serializable]
public class SmoothFollow : MonoBehaviour {

	public  Transform target;
	public float distance=10.0f;
	public float height=5.0f;
	public float heightDamping=2.0f;
	public float rotationDamping=3.0f;
	public bool cinematicSlowMo=false;
	private Quaternion currentRotation;
	private float wantedRotationAngle;
	private float wantedHeight;
	private float currentRotationAngle;
	private float currentHeight;
	private Transform me;
	private Transform player;

	private AudioSource musicSource;


	private	Vector3 lastPosition;
	public virtual void Start () {
		me= transform;
		player = GameObject.FindGameObjectWithTag("Player").transform;
		musicSource = (AudioSource)Camera.main.audio;
	}
	
	public virtual void LateUpdate () {
		if (!target) return;
		lastPosition = me.position;
		if(Player.isPause){
			Time.timeScale = 0;
			if(Time.timeScale < 0.1f)Time.timeScale = 0;
		}else{
			// With time at 0, deltaTime is 0 and the Lerp below cannot move, so a 0.2 nudge
			// restarts it.
			if(Time.timeScale < 0.2f)Time.timeScale +=0.2f;
			if(cinematicSlowMo ){
				Time.timeScale = Mathf.Lerp(Time.timeScale,0.2f,Time.deltaTime*10);
				// These overwrite height every unpaused frame, so the inspector value lasts only
				// until the first LateUpdate.
				height = 0.08f;
			}else{
				Time.timeScale = Mathf.Lerp(Time.timeScale,1f,Time.deltaTime*10);
				height =1.5f;
			}
		}

		musicSource.volume = Time.timeScale;
		// Keeps physics steps per game second constant: at scale 0.2 the step is 0.004 seconds.
		Time.fixedDeltaTime = 0.02f * Time.timeScale;
		


		wantedRotationAngle = target.eulerAngles.y;
		wantedHeight = target.position.y + height;
		currentRotationAngle = me.eulerAngles.y;
		currentHeight = me.position.y;
		currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		currentRotation = Quaternion.Euler (0,currentRotationAngle, 0);
		me.position = target.position;
		// Places the camera distance units behind the target along the damped yaw. With yaw 90 and
		// distance 10 it sits 10 units toward -x.
		me.position -= currentRotation * Vector3.forward * distance;
		

		me.position = new Vector3(me.position.x,currentHeight,me.position.z);

		if(me.position.y < target.position.y)
			me.position = new Vector3(me.position.x,target.position.y,me.position.z);

		// Keeps the camera within 2 units of the player on x.
		me.position = new Vector3(Mathf.Clamp(me.position.x,player.position.x-2,player.position.x+2),me.position.y,me.position.z);

		me.LookAt (target);
	}
}
