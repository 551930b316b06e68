/*
 * Hazard that rides on a Mover and reacts to trigger contacts. On enable it resets its health and
 * physics and snaps onto the ground below. If the downward ray misses, or hits anything other than
 * a collider named "Cube" without a rigidbody, it switches itself off. Player and enemy contacts
 * run DoHit, and Update drives a delegate that is InGame while active, RollAndBurn while falling,
 * and null once settled.
 */
using UnityEngine;

// Obstacle

[AddComponentMenu("Core/Obstacle")]
[RequireComponent(typeof(Mover))]

public class Obstacle : MonoBehaviour
{
    [SerializeField] float baseDamage = 5;
    /// <summary>
    /// Player damage is baseDamage times speedMultiplier plus fixedDamage. With the defaults
    /// (multiplier 0), that is 0 + 5 = 5.
    /// </summary>
    [SerializeField] float speedMultiplier;
    [SerializeField] float speedReduce = 0.5f;
    [SerializeField] float fuelDamage;
    [SerializeField] float fixedDamage = 5;

    [SerializeField] ParticleSystem hitFx;
    [SerializeField] hitAction whenHit;
        
    [HideInInspector]
    public float height;
    
    private System.Action action;
    private Transform me;
    private Mover mover;
    private Health health;
    private Rigidbody rb;
    private RaycastHit rayHit;
    private Vector3 v;



    
    public void  Awake ()
    {
        me = transform;
        action = InGame;
        mover = (Mover) GetComponent(typeof(Mover));
        health = (Health) GetComponent(typeof(Health));
        rb = rigidbody;
        // Half the visual height, used in OnEnable to rest the object on the ground. Start
        // recomputes it and prefers the collider's bounds when both exist.
        if (renderer) height = renderer.bounds.size.y/2;
    }
    
    public void Start()
    {
        if (renderer)  height = renderer.bounds.size.y/2;
        if (collider)  height = collider.bounds.size.y/2;
        if (hitFx != null)
        {
            // The prefab reference is replaced by a single instance parked far away, which this
            // obstacle reuses for each hit.
            hitFx = (ParticleSystem)Instantiate(hitFx, new Vector3(999,999,999), Quaternion.identity);
            hitFx.Clear();
        }
    }
    
    public void OnEnable ()
    {
        v = Vector3.zero;
        // Without Health, the reset and ground placement below are skipped.
        if (health == null) return;
        health.ResetHealth();
    
        if(rb) 
            { 
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                rb.constraints = RigidbodyConstraints.FreezeRotation;
            }
        me.eulerAngles = Vector3.zero; 
        action = InGame;
        
        if(Physics.Raycast(me.position + Vector3.up*0.5f, -Vector3.up, out rayHit, 99))  
        {
            // The hit point plus height places it on the surface, but y is then forced to 0.5
            // anyway.
            me.position = rayHit.point + Vector3.up * height;
            Vector3 position = me.position;
            position.y = 0.5f;
            me.position = position;
            if (rayHit.collider.name != "Cube" || rayHit.collider.rigidbody)
            {
                Debug.DrawRay(me.position + Vector3.up*10, Vector3.down*99, Color.black, 1);
                gameObject.SetActive(false);
            }       
        }
        else
        {
            Debug.DrawRay(me.position + Vector3.up*10, Vector3.down*99, Color.black, 1);
            gameObject.SetActive(false);
        }
        
    }
    
    public void OnTriggerEnter (Collider collider )
    {
        if (action == (System.Action)RollAndBurn)
        {
            // While tumbling, a trigger contact bounces it, so a v.y of -5 becomes 3. Once the
            // bounce drops below 0.1 on a contact without a rigidbody, action becomes null and it
            // stops moving.
            v.y = Mathf.Abs(v.y)*0.6f;
            if (v.y < 0.1f && collider.rigidbody == null) action = null;
        }
        if (collider.CompareTag("Player"))
        {
            ((Health) collider.GetComponent(typeof(Health))).Hurt(baseDamage*speedMultiplier + fixedDamage);
            ((Player) collider.GetComponent(typeof(Player))).speed *= (1-speedReduce);
            ((Player) collider.GetComponent(typeof(Player))).AddFuel(-fuelDamage);
        DoHit();
        }
        // Objects tagged Bonus ignore enemy contacts.
        if (collider.CompareTag("Enemy") && !gameObject.CompareTag("Bonus")) DoHit();
    }

    public void DoHit()
    {
        // Only the first hit counts, because once the object is tumbling or stopped, action is no
        // longer InGame.
        if (action != (System.Action)InGame) return;
        if (whenHit == hitAction.deactivate)  // just deactivate
            {
                gameObject.SetActive(false);
            }

            else if (whenHit == hitAction.spawnParticles) // set off fx  peice in fx direction
            {
                if (hitFx != null)
                {
                    hitFx.transform.position = transform.position;
                    hitFx.gameObject.SetActive(false);
                    hitFx.gameObject.SetActive(true);
                    hitFx.Clear();
                    // Burst speed is half the mover's speed plus an integer from 4 to 7, so a
                    // speed of 10 gives 9 to 12.
                    hitFx.startSpeed = mover.speed*0.5f + Random.Range(4,8);
                    hitFx.Play();
                }
                gameObject.SetActive(false);
            }

            else if (whenHit == hitAction.spin) // holditem spin and burn
            {
               if (hitFx != null)
                {
                    hitFx.transform.position = transform.position;
                    hitFx.gameObject.SetActive(false);
                    hitFx.gameObject.SetActive(true);
                    hitFx.Clear();
                    hitFx.startSpeed = mover.speed*0.5f + Random.Range(4,8);
                    hitFx.Play();
                }
                // Small random drift plus an upward launch of 5, after which RollAndBurn drives
                // the fall.
                v = Random.onUnitSphere*0.25f;
                v.y = 5;
                me.eulerAngles = Random.onUnitSphere*360;
                action = RollAndBurn;
                return;
            }

            else if (whenHit == hitAction.thrown) // thrown
            {
                return;
            }
    }

    
void InGame ()
    {
        // Depleted health triggers the same hit behavior as a collision.
        if (health != null && health.health <= 0) 
        {
            DoHit();
        }
    }
    
    void RollAndBurn ()
    {
        // Gravity of 10 per second squared, so a launch at 5 peaks after half a second.
        v.y -= Time.deltaTime * 10;
        me.position += v * Time.deltaTime;
        // Spins 1000 degrees per second about the world x axis through its own position.
        me.RotateAround(me.position, Vector3.right,1000*Time.deltaTime);
    }

    public void Update ()
    {
        if (action != null) action();
    }
}
