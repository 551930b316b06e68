/*
 * Moves an object along world z each frame at the level's speed minus its own speed. A rigidbody
 * gets its velocity set directly. Without one, the transform is shifted by the same rate times
 * frame time. Objects with a nonzero ownSpeed also cast two forward feelers and steer away from
 * whichever side alone is blocked. Anything that passes z = -4 is deactivated.
 */
using UnityEngine;

// Mover
//
// Simple forward movement for constant moving objects.  
// You can add slight horizontal movement and set up levelmanager interactions

[AddComponentMenu("Misc/Mover")]

public class Mover : MonoBehaviour
{
    private LevelManager levelManager;
    private Transform me;
    private bool LBumper;
    private bool RBumper;
    private RaycastHit rayHit;
    private Rigidbody rb;
    
    public float speed, ownSpeed;


    public void  Start ()
    {
        // Cached in Start because Update needs levelManager, so objects with no LevelManager on
        // the main camera are switched off here.
        me = transform;
        rb = rigidbody;
        levelManager = (LevelManager) Camera.main.GetComponent(typeof(LevelManager));
        if (levelManager == null) gameObject.SetActive(false);
    }
    
    public void  Update ()
    {
        speed = levelManager.speed;
        if (rb)
        {
            // For example, a level speed of 10 and an ownSpeed of 4 give a z velocity of -6,
            // toward the camera.
            float zSpeed = ownSpeed - speed;
            Vector3 velocity;
            velocity = rb.velocity;
            velocity.z = zSpeed;
            rb.velocity = velocity;
        }   
        else
        {
            Vector3 position = me.position;
            position.z -= (speed - ownSpeed) * Time.deltaTime;
            me.position = position;
        }
        
        if (ownSpeed != 0)
        {
            // Both feelers start half a unit up and one unit behind, and reach 15 units ahead and
            // 2.5 to either side.
            LBumper = Physics.Linecast(me.position + me.up*0.5f - me.forward, me.position + me.up*0.5f + me.forward*15 - me.right*2.5f);
            RBumper = Physics.Linecast(me.position + me.up*0.5f - me.forward, me.position + me.up*0.5f + me.forward*15 + me.right*2.5f); 
            
            Debug.DrawLine(me.position + me.up*0.5f - me.forward, me.position + me.up*0.5f + me.forward*15 - me.right*2.5f, LBumper ? Color.red : Color.green);
            Debug.DrawLine(me.position + me.up*0.5f - me.forward, me.position + me.up*0.5f + me.forward*15 + me.right*2.5f, RBumper ? Color.red : Color.green);

            // Steering only happens when exactly one side is blocked. Each frame, yaw eases 5%
            // toward 30 degrees when the left side is blocked, or toward -30 when the right side
            // is.
            if (LBumper != RBumper)
            {
                if (LBumper)
                {
                    Vector3 angles = me.eulerAngles;
                    angles.y = Mathf.LerpAngle(me.eulerAngles.y, 30, 0.05f);
                    me.eulerAngles = angles;
                }
                if (RBumper)
                {
                    Vector3 angles = me.eulerAngles;
                    angles.y = Mathf.LerpAngle(me.eulerAngles.y, -30, 0.05f);
                    me.eulerAngles = angles;
                }
            }
            
            if(rb)
            {
                // Sideways speed follows the current heading, at half of ownSpeed.
                float xSpeed = ownSpeed * 0.5f * me.forward.x;
                Vector3 velocity1;
                velocity1 = rb.velocity;
                velocity1.x = xSpeed;
                rb.velocity = velocity1;
            }   
            else
            {
                Vector3 position1 = me.position;
                position1.x += ownSpeed * 0.5f * me.forward.x * Time.deltaTime;
                me.position = position1;
            }
          
        }
              
        if (me.position.z < -4) gameObject.SetActive(false);
    }
}
