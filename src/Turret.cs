/*
 * Aims an enemy turret at the Player-tagged object and fires its Gun through two states. Tracking
 * turns toward the target and, once the shot conditions are met, switches to Shooting; Shooting
 * fires once and switches back. Update runs the current state only while Health is above zero.
 * Health is looked up on the object first, then on its parent, then on the root.
 */
using UnityEngine;

[AddComponentMenu("Core/Enemy Turret")]

public class Turret : MonoBehaviour {
	
	public bool tracking = true;
	
	public float trackSpeed = 1;
	public float range = 20;
	
	private System.Action<float> action;
	private Gun gun;
	
	private Transform me;
	private Vector3 rot;
	
	private Player player;
	private Transform target;
	private float coolDown;
	
	private Health health ;
	
	private RaycastHit rayHit;
	
	private float baseDamage = 0;
	private LevelManager levelManager;
	
	public void Start(){
      gun = (Gun) GetComponent(typeof(Gun));
      // Shooting scales this captured base value, not the gun's current damage field.
      baseDamage = gun.damage;
      me = transform;
      target = GameObject.FindGameObjectWithTag ("Player").transform;
      levelManager	= (LevelManager) Camera.main.GetComponent(typeof(LevelManager));
	
	  action = Tracking;
      health = (Health)GetComponent(typeof(Health));
      if (health == null) health = (Health)me.parent.GetComponent(typeof(Health));
      if (health == null) health = (Health)me.root.GetComponent(typeof(Health));
	}
	
	void Tracking(float dt){
		if(tracking){
		   // The aim point is one unit forward of the target.
		   rot = Quaternion.LookRotation(target.position+Vector3.forward-me.position).eulerAngles;
		   
		   Vector3 angles = me.eulerAngles;
		   // A negative trackSpeed snaps the yaw to the target; otherwise the yaw eases toward it
		   // by dt*trackSpeed each frame.
		   if(trackSpeed >= 0) angles.y = Mathf.LerpAngle(me.eulerAngles.y,rot.y,dt*trackSpeed);
           else angles.y = rot.y;
		   me.eulerAngles = angles;
		   angles = me.eulerAngles;
		   angles.x = rot.x;
		   me.eulerAngles = angles;
		   // The 90-degree offset applies only to the rotation passed to Gun.Fire, not to the
		   // turret's transform.
		   rot.x += 90; // offset
		   
		   coolDown += dt;
		   // Firing needs the yaw within 2.5 degrees, the target within range, and more than one
		   // second since the last shot.
		   if(Mathf.Abs(Mathf.DeltaAngle(me.eulerAngles.y,rot.y)) < 2.5f && Vector3.Distance(me.position,target.position) < range && coolDown > 1){
	            Physics.Linecast (me.position+Vector3.up*0.5f, target.position+Vector3.up*0.5f,out rayHit);
	            // The turret fires only if the line's first hit is the target, so anything in
	            // between blocks the shot.
	            if(rayHit.transform == target){ 
	            	coolDown = 0;
	            	action = Shooting;
	            }
	       }
        }else{
		   coolDown += dt;
		   // A non-tracking turret fires every three seconds, whatever its aim or line of sight.
		   if(coolDown > 3){
	            Physics.Linecast (me.position, target.position, out rayHit);
	            coolDown = 0;
	            action = Shooting;
	       }
        }
	}
	
	void Locking(float dt){
		
	}
	
	void Shooting(float dt){
		// Damage grows by 0.2 per checkpoint: a base of 10 at checkpoint 3 gives 10*1.6 = 16.
		gun.Fire(rot, Vector3.Distance(transform.position,target.position), baseDamage*(1+levelManager.currentCheckPoint*0.2f));
		coolDown += dt;
		action = Tracking;
		coolDown = 0;
	}
	
	// Update is called once per frame
	public void Update () {
		// Once health reaches zero the current state stops running, but it is kept.
		if(health.health > 0){
		  if(action != null) action(Time.deltaTime);
		}
	}
}
