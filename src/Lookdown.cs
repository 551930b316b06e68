/*
 * Locks world rotation to its value at Start, resetting it every frame whatever the parent does.
 */
using UnityEngine;

[AddComponentMenu("Misc/LookStay")]

[System.Serializable]
public class Lookdown : MonoBehaviour {
	private Transform me;
	private Vector3 vec;
	public virtual void  Start () {
		me = this.transform;
		vec = me.eulerAngles;
	}
	public virtual void Update () {
		me.eulerAngles = vec;
	}
}
