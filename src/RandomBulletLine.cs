/*
 * Draws a flickering tracer: each frame a 2 unit segment starts at a random point 0 to 10 units
 * ahead along the forward axis. It needs a LineRenderer with two positions.
 */
using UnityEngine;

[AddComponentMenu("Misc/RandomBulletLine")]

[System.Serializable]
public class RandomBulletLine : MonoBehaviour {
	LineRenderer line;
	Transform me;
	Vector3 start;
	Vector3 end;
	public virtual void Start () {
		line = (LineRenderer)gameObject.GetComponent(typeof(LineRenderer));
		me=transform;
	
	}
	
	public virtual void LateUpdate () {
		start = me.position;
		start += me.rotation * Vector3.forward *Random.value*10;
		end = start + me.rotation *Vector3.forward * 2;
		line.SetPosition(0,start);
		line.SetPosition(1,end);
	}
}
