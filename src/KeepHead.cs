/*
 * Records the local rotation at Start and reapplies it every frame, undoing any local rotation
 * change, while parent rotation still carries through.
 */
using UnityEngine;

[AddComponentMenu("Misc/Keep Head")]
[System.Serializable]
public class KeepHead : MonoBehaviour {
	[SerializeField]
	private Vector3 rot;
	private Transform me;
	public virtual void Start () {
		rot = this.transform.localEulerAngles;
		me = this.transform;
	}
	public virtual void Update () {
		me.localEulerAngles = rot;
	}
}
