using UnityEngine;

/// <summary>
/// A round from a gun's pool. It flies along its forward at speed, and the first thing it hits
/// that has a Health, other than its own shooter, is hurt by its damage. It is put back in the
/// pool (deactivated) on a hit or past its range.
/// </summary>
[AddComponentMenu("Core/Bullets")]
public class Bullets : MonoBehaviour {
	
	public float speed = 60;
	public float damage = 1;
	public float range = 100;
	
	private Transform myParent;
	private Transform me;
	private float flown;
	private RaycastHit rayHit;
	
	public void SetParent(Transform _myParent){
		myParent = _myParent;
	}
	
	public void OnEnable(){
		flown = 0;
	}
	
	public void Update(){
		if(me == null) me = transform;
		float step = speed * Time.deltaTime;
		// The ray covers this frame's flight, so a fast round cannot pass through a thin target.
		if(Physics.Raycast(me.position, me.forward, out rayHit, step) && rayHit.transform != myParent){
			Health health = (Health) rayHit.transform.GetComponent(typeof(Health));
			if(health) health.Hurt(damage);
			gameObject.SetActive(false);
			return;
		}
		me.position += me.forward * step;
		flown += step;
		if(flown > range) gameObject.SetActive(false);
	}
}
