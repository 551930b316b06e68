/*
 * Spins a wheel model about one chosen local axis. The rate depends on how much the level scroll
 * speed exceeds the root body's forward velocity. The rate is 89.5 degrees per second per unit of
 * that difference, so a speed of 10 against a velocity of 2 gives 716°/s.
 */
using System;
using UnityEngine;

[Serializable]
public class Tire : MonoBehaviour
{
    private Rigidbody rootBody;
    private Transform me;
    private LevelManager levelManager;
    public TireDirection dir;

	public virtual void  Start ()
	{
		this.me = transform;
		// Reads the rigidbody on the hierarchy root, not on the tire itself.
		this.rootBody = transform.root.rigidbody;
		this.levelManager = (LevelManager)Camera.main.GetComponent(typeof(LevelManager));
	}
	
	public virtual void  Update ()
	{
		if (this.dir == TireDirection.x)
		{
			// When the body moves faster than the level, the difference is negative and the wheel
			// turns backward.
			float valToSet = this.me.localEulerAngles.x + (levelManager.speed - rootBody.velocity.z)* Time.deltaTime * 89.5f;
			Vector3 newVec3 = this.me.localEulerAngles;
			newVec3.x = valToSet;
			this.me.localEulerAngles = newVec3;
		}
		
		if (this.dir == TireDirection.y)
		{
			float valToSet = this.me.localEulerAngles.y + (levelManager.speed - rootBody.velocity.z)* Time.deltaTime * 89.5f;
			Vector3 newVec3 = this.me.localEulerAngles;
			newVec3.y = valToSet;
			this.me.localEulerAngles = newVec3;
		}
		
		if (this.dir == TireDirection.z)
		{
			float valToSet = this.me.localEulerAngles.z + (levelManager.speed - rootBody.velocity.z)* Time.deltaTime * 89.5f;
			Vector3 newVec3 = this.me.localEulerAngles;
			newVec3.z = valToSet;
			this.me.localEulerAngles = newVec3;
		}
		
		// Only the x angle is checked. When it reads above 360, 720 is subtracted.
		if (this.me.localEulerAngles.x > 360)
		{
			float valToSet = this.me.localEulerAngles.x - 720;
			Vector3 newVec3 = this.me.localEulerAngles;
			newVec3.x = valToSet;
			this.me.localEulerAngles = newVec3;
		}
	}
}
