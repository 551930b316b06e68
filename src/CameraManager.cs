/*
 * Moves the main camera between fixed shop viewpoints. SetState turns a State into an index (0 to
 * 5) into the paired camPost and camTargetT arrays and starts a short pause. Update then eases the
 * camera toward camPost[index] while it keeps looking at a point eased toward camTargetT[index].
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shop/Camera Manager")]
public class CameraManager : MonoBehaviour
{
    public State state;
    public Transform[] camPost;
    public Transform[] camTargetT;
    private Camera cam;
    private Vector3 camTarget;
    private Vector3 camTargetSet;
    private Transform camT;
    private int currentCamPost;
    private float wait = 0f;
	
	public virtual void  Start ()
	{
        this.cam = Camera.main;
        this.camT = this.cam.transform;
        // The first look point is fixed here; Update then drifts it toward the first viewpoint's
        // target.
        this.camTarget = new Vector3(0, 0.25f, -0.25f);
        this.camTargetSet = this.camTarget;
        SetState(State.main);
	}
	
	/// <summary>
	/// Any state not listed keeps the previous index. Credits and wheels share viewpoint 4.
	/// </summary>
	public virtual void  SetState ( State newState )
	{
        this.state = newState;
		if (newState == State.main) currentCamPost = 0;
        else if (newState == State.customize) currentCamPost = 1;
        else if (newState == State.weapon) currentCamPost = 2; 
        else if (newState == State.paint) this.currentCamPost = 3;
        else if (newState == State.credits) this.currentCamPost = 4;
        else if (newState == State.wheels) this.currentCamPost = 4;
		if (newState == State.highScore) this.currentCamPost = 5;
		// Update takes 5 off per second, so the camera holds still for about 0.4 s.
		wait = 2;
    }
	
	public virtual void  Update ()
	{
        if (this.wait > 0) this.wait -= Time.deltaTime * 5;
        else {
            // A factor of deltaTime*5 closes about 8% of the gap per frame at 60 fps, which gives
            // an ease-out. LookAt uses the eased point so the turn is smooth as well.
            this.camTarget = Vector3.Lerp(this.camTarget, this.camTargetT[this.currentCamPost].position, Time.deltaTime * 5);
	        this.camT.position = Vector3.Slerp(this.camT.position, this.camPost[this.currentCamPost].position, Time.deltaTime * 5);
            this.camT.LookAt(this.camTarget);     
        }
    }
}
