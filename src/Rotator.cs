/*
 * Spins the object by localRotation degrees per second around its local axes, scaled by frame
 * time.
 */
using UnityEngine;

[System.Serializable]
public class Rotator : MonoBehaviour {
	[SerializeField]
	private Vector3 localRotation;
	private Transform me;

	public virtual void Start () {
		me = transform;
	}
	
	public virtual void Update () {
		me.localEulerAngles = me.localEulerAngles + localRotation*Time.deltaTime;
	}
}
