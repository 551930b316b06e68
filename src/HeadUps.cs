/*
 * Homes a bullet onto a point near the player, picked on each enable. Speed starts at 5 and rises
 * 5 per second toward 100, and turning begins past 25, about four seconds in.
 */
using UnityEngine;

[System.Serializable]
public class HeadUps : MonoBehaviour {
	private Transform player;
	private Vector3 target;
	private Transform me;
	private Vector3 tRotation;
	private Bullets bullet;
	// The look-ups are made on Awake, since OnEnable, which uses them, runs before Start.
	public virtual void Awake () {
		player = GameObject.FindGameObjectWithTag("Player").transform;
		bullet = (Bullets)GetComponent(typeof(Bullets));
		me =transform;
	}
	public virtual void OnEnable () {
		bullet.speed = 5;
		// The aim point is fixed per enable, so later player motion is not tracked.
		target = player.position + Vector3.forward + Random.insideUnitSphere;
	}
	public virtual void Update () {
		if(bullet.speed < 100)
			bullet.speed+=Time.deltaTime*5;
		if(bullet.speed >25){
			tRotation = Quaternion.LookRotation(target-me.position).eulerAngles;
			me.eulerAngles = Vector3.Slerp(me.eulerAngles,tRotation,Time.deltaTime*3);
		}
	}
}
