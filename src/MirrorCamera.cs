/*
 * Renders a reflection in the plane y = 0. Each frame it copies the main camera, negates its
 * height and pitch, then flips the projection upside down.
 */
using UnityEngine;

[RequireComponent (typeof(Camera))]
[System.Serializable]
public class MirrorCamera : MonoBehaviour {
	private Transform mainCamT;
	private Camera mirrorCam;
	public virtual void Start () {
		mainCamT = Camera.main.transform;
		mirrorCam = camera;
	}
	public virtual void Update () {
		mirrorCam.transform.position = mainCamT.position;
		mirrorCam.transform.eulerAngles = mainCamT.eulerAngles;
		float y = mirrorCam.transform.position.y * -1;
		var v  = mirrorCam.transform.position;
		v.y = y;
		mirrorCam.transform.position=v;
		float x = mirrorCam.transform.eulerAngles.x * -1 ;
		var r = mirrorCam.transform.eulerAngles;
		r.x = x;
		mirrorCam.transform.eulerAngles = r;
	}
	public virtual void OnPreCull () {
		// Resets first so the flip is applied once per frame instead of stacking on the previous
		// matrix.
		mirrorCam.ResetWorldToCameraMatrix ();
		mirrorCam.ResetProjectionMatrix ();
		mirrorCam.projectionMatrix = mirrorCam.projectionMatrix * Matrix4x4.Scale ( new Vector3 ( 1, -1, 1 ) );
	}
	public virtual void OnPreRender () {
		// The flip reverses triangle winding, so culling is inverted for this camera and restored
		// afterward for others.
		GL.SetRevertBackfacing (true);
	}
	public virtual void OnPostRender () {
		GL.SetRevertBackfacing (false);
	}
}
