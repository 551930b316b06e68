/*
 * Each frame sets this emitter's world z velocity to minus the level speed and leaves x and y as
 * they are, so particles stream backward at level speed.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Misc/StaticParticle")]
public class StaticParticle : MonoBehaviour
{
    private LevelManager levelManager;
    private ParticleEmitter fx;
    private float speed;
    private int i = 0;

	public virtual void  Start ()
	{
		this.fx = particleEmitter;
		this.levelManager = (LevelManager)Camera.main.GetComponent(typeof(LevelManager));
	}
	
	public virtual void  Update ()
	{
		this.speed = this.levelManager.speed;
        this.fx.worldVelocity = new Vector3(this.fx.worldVelocity.x, this.fx.worldVelocity.y, -this.speed);
	}
}
