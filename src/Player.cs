/*
 * Drives a Unity player bike from its start animation through riding, dying or finishing, and the
 * end screens. Start picks StartingBike as the current per-frame action and asks PlayerData to
 * load, with EnterGame as the callback that builds the guns, HUD and overlay instances. Update
 * runs whichever delegate is in action each frame, so the state machine is StartingBike, then
 * InGame, then SlowingDown; Respawn returns to InGame. InGame reads input, steers by rolling the
 * transform, drains fuel and counts distance toward checkpoints. It also pushes speed and progress
 * to LevelManager and HoloGUI. The static isPause is shared by every Player and is toggled by both
 * Escape and the on-screen pause button.
 */
using System;
using UnityEngine;

[RequireComponent(typeof (Health))]
[AddComponentMenu("Core/Player")]
[HideInInspector][System.Serializable]
public class Player : MonoBehaviour{
    public Gun gun1;
    public Gun gun2;
    public float speed;
    /// <summary>
    /// Static, so it is one flag for all instances and is reset to false by UnPause during Start.
    /// </summary>
    [System.NonSerialized] public static bool isPause;
    [SerializeField] private GameObject crossHair;
    public Transform head;
    private TextMesh credits;
    [SerializeField] private GUIText countDownText;
    private int countDown;
    [SerializeField] private CheckPointAnimator checkPointIndicator;
    /// <summary>
    /// Length of each track segment between checkpoints; their sum is totalDistance, the
    /// denominator of the progress bar.
    /// </summary>
    [SerializeField] private int[] checkPointDistances;
    /// <summary>
    /// Distance left in the current segment; it counts down in InGame and triggers the next
    /// checkpoint at zero or below.
    /// </summary>
    [SerializeField] private float distanceToCheckPoint;
    [SerializeField] private Joystick joyStick;
    [SerializeField] private GUITexture shootBtn;
    [SerializeField] private bool isMobile;
    [SerializeField] private float turnSpeed = 20f;
    [SerializeField] private float fuel = 100;
    [SerializeField] private float maxFuel = 100;
    [SerializeField] private ParticleEmitter deathFX;
    [SerializeField] private Pause pause;
    private float score;
    private int currentCheckPointScore;
    private int totalDistance;
    private int totalCheckPointDistanceTravelled;
    private float distance;
    [SerializeField] private GameOver gameOver;
    [SerializeField] private GameOver finished;
    [SerializeField] private GameObject ride;
    [SerializeField] private GameObject starting;
    [SerializeField] private GUITexture hurtIndicator;

    private Health health;
    private Transform gunPodL;
    private Transform gunPodR;
    private Transform me;
    private Rigidbody rb;
    private LevelManager levelManager;
    private Transform tire;
    private HoloGUI holoGui;
    private Material tireMat;
    private Transform camGUI;
    private int ctr;
    private float dT;
    private bool isTurning;
    private int i;
    /// <summary>
    /// Per-frame state handler called from Update; swapping this delegate is how the bike changes
    /// phase.
    /// </summary>
    private Action action = null;
    private AudioSource engineS;
    private RaycastHit rayHit;
    /// <summary>
    /// Overwritten with 30 every InGame frame, then lowered toward zero by SlowingDown.
    /// </summary>
    private float targetSpeed = 25;
    public void Start(){
        me = transform;
        rb = rigidbody;
        health = GetComponent("Health") as Health;
        levelManager = Camera.main.GetComponent("LevelManager") as LevelManager;
        isMobile = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
        Time.timeScale = 1.0f;
        UnPause();
        countDown = 3;
        countDownText.gameObject.SetActive(false);
        countDownText.text = countDown.ToString();
        totalDistance = 0;
        totalCheckPointDistanceTravelled = 0;
        speed = 0;
        levelManager.speed = 0;
        levelManager.roadMat.SetFloat("_VBlur", Mathf.Clamp01(speed/50));
        // Sums all segment lengths; for example, segments of 100, 200 and 300 give totalDistance
        // 600.
        for(i = 0; i < checkPointDistances.Length; i++)
            totalDistance += checkPointDistances[i];
        engineS = GetComponent("AudioSource") as AudioSource;
        action = StartingBike;
        // Empties the static per-checkpoint score list so a new run starts its subtraction in
        // InGame from zero.
        while(PlayerData.scorePerCheckPoint.Count > 0)
            PlayerData.scorePerCheckPoint.RemoveAt(0);
        // EnterGame runs only once PlayerData has loaded, so fields it assigns, such as gunPodL
        // and holoGui, stay null until then.
        PlayerData.Load(EnterGame);
        // Logs an event only when SplashScreen holds an agent instance.
        if(SplashScreen._flurryAgent != null)
            SplashScreen._flurryAgent.logEvent("Player Start Game");
        hurtIndicator.gameObject.SetActive(false);
    }

    public void StartingBike() {
        // Shows the countdown once the start animation is within 3 seconds of its end; the
        // activeSelf check keeps InvokeRepeating from being scheduled again on later frames.
        if(starting.animation["Starting"].time >= starting.animation["Starting"].length - 3
            && !countDownText.gameObject.activeSelf) {
            countDownText.gameObject.SetActive(true);
            InvokeRepeating("DoCountDown", 1, 1);
        }
        // At 90% of the start animation the gun pods are moved from the Starting body to the Ride
        // body, so the guns stay mounted when Starting is hidden. This needs EnterGame to have set
        // gunPodL and gunPodR first.
        if(starting.animation["Starting"].normalizedTime >= 0.9f
            && !ride.activeSelf) {
                gunPodL.transform.parent = ride.transform.FindChild("Body");
                gunPodR.transform.parent = ride.transform.FindChild("Body");
            starting.SetActive(false);
            ride.SetActive(true);
            ride.animation.Play("ride");
            action = InGame;
        }
    }

    /// <summary>
    /// Called once per second from 3, showing 2, 1 and then 0. At zero it stops repeating, lets
    /// EnemyManager spawn enemies and hides the text. InGame keeps speed at 0 while countDown is
    /// above zero.
    /// </summary>
    public void DoCountDown(){
        countDown--;
        countDownText.text = countDown.ToString();
        if(countDown <= 0){
            CancelInvoke("DoCountDown");
            ((EnemyManager)Camera.main.GetComponent("EnemyManager")).EnableSpawn();
            countDownText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Uses the HoloGUI under the head if it exists and is active; otherwise it falls back to the
    /// one under the main camera.
    /// </summary>
    private void EnterGame(){
        tire = transform.FindChild("Ride/Body/Swingarm/Rear Tire");
        tireMat = tire.renderer.material;
        if(head.FindChild("gui"))
            holoGui = head.FindChild("gui").GetComponent("HoloGUI") as HoloGUI;
        if(holoGui == null || !holoGui.gameObject.activeSelf)
            holoGui = Camera.main.transform.FindChild("gui").GetComponent("HoloGUI") as HoloGUI;
        camGUI = Camera.main.transform.FindChild("GUI").transform;
        //Init. Pause
        pause = Instantiate(pause) as Pause;
        pause.transform.parent = camGUI;
        pause.transform.localPosition = new Vector3(0,.2f,.8f);
        pause.transform.localEulerAngles = new Vector3(0,-150,0);
        pause.gameObject.SetActive(false);
        checkPointIndicator = Instantiate(checkPointIndicator) as CheckPointAnimator;
        checkPointIndicator.gameObject.SetActive(false);
        gameOver = Instantiate(gameOver) as GameOver;
        gameOver.transform.parent = camGUI;
        gameOver.transform.localPosition = Vector3.zero;
        gameOver.transform.localEulerAngles = Vector3.zero;
        gameOver.gameObject.SetActive(false);
        finished = Instantiate(finished) as GameOver;
        finished.transform.parent = camGUI;
        finished.transform.localPosition = Vector3.zero;
        finished.transform.localEulerAngles = Vector3.zero;
        finished.gameObject.SetActive(false);
        // The pods are found under Starting because that body is visible first; StartingBike moves
        // them under Ride later.
        gunPodL = transform.FindChild("Starting/Body/GunPodL");
        gunPodR = transform.FindChild("Starting/Body/GunPodR");
        GameObject gunObj;
        // Both guns come from the same resource chosen by PlayerData.primary, one on each pod,
        // shrunk to 0.75 scale.
        gunObj = (GameObject)Resources.Load("Guns/" + PlayerData.primary, typeof(GameObject));
        gun1 = (Instantiate(gunObj) as GameObject).GetComponent(typeof(Gun)) as Gun;
        gun2 = (Instantiate(gunObj) as GameObject).GetComponent(typeof(Gun)) as Gun;
        gun1.transform.parent = gunPodL;
        gun2.transform.parent = gunPodR;
        gun1.transform.localPosition = gun2.transform.localPosition = Vector3.zero;
        gun1.transform.localEulerAngles = gun2.transform.localEulerAngles = Vector3.zero;
        gun1.transform.localScale = Vector3.one * 0.75f;
        gun2.transform.localScale = Vector3.one * 0.75f;
        speed = 0;
        joyStick = Instantiate(joyStick) as Joystick;
        // Scales the serialized 20 down to 2, which sets every lerp rate in InGame and
        // SlowingDown; for example, mobile steering then uses t = dT * 2.
        turnSpeed *= 0.1f;
        if(deathFX){
            deathFX = Instantiate(deathFX) as ParticleEmitter;
            deathFX.gameObject.SetActiveRecursively(false);
            deathFX.transform.parent = me;
            deathFX.transform.localPosition = new Vector3(0,0.5f,0);
        }

        float r;
        Rect inset;

        // Buttons are square and one screen height divided by 3.2 on a side, so 200 pixels on a
        // 640-pixel-tall screen. Rect is a struct, so each edit is copied out, changed and
        // assigned back.
        r = Screen.height / 3.2f;
        inset = shootBtn.guiTexture.pixelInset;
        inset.width = r;
        shootBtn.guiTexture.pixelInset = inset;
        inset = shootBtn.guiTexture.pixelInset;
        inset.height = r;
        shootBtn.guiTexture.pixelInset = inset;

        r = Screen.height / 3.2f;
        inset = joyStick.guiTexture.pixelInset;
        inset.width = r;
        joyStick.guiTexture.pixelInset = inset;
        inset = joyStick.guiTexture.pixelInset;
        inset.height = r;
        joyStick.guiTexture.pixelInset = inset;

        joyStick.gameObject.SetActive(isMobile);
        shootBtn.gameObject.SetActive(isMobile);

        // Skips ahead PlayerData.currentLevel checkpoints and adds each skipped segment to the
        // travelled total. With currentLevel 2, travelled becomes d[0] + d[1] and
        // currentCheckPoint rises by 2.
        for(i = 0; i < PlayerData.currentLevel; i++){
            totalCheckPointDistanceTravelled += checkPointDistances[levelManager.currentCheckPoint];
            levelManager.currentCheckPoint++;
        }
        distanceToCheckPoint = checkPointDistances[levelManager.currentCheckPoint];
        holoGui.UpdateHealth(health.health / health.maxHealth);
        holoGui.UpdateLGun(0, false);
        holoGui.UpdateContinue(PlayerData.continues);
        holoGui.UpdateFuel(fuel / maxFuel);
        holoGui.UpdateBounty(PlayerData.cash);
        // Progress is (travelled + current segment length - remaining) / total. With 100
        // travelled, a 200 segment, 150 left and a total of 1000, that gives 0.15.
        holoGui.UpdateDistance(
            (totalCheckPointDistanceTravelled + checkPointDistances[levelManager.currentCheckPoint] - distanceToCheckPoint)
            * 1.0f / totalDistance);
    }

    private void UpdateFuel(){
        holoGui.UpdateFuel(fuel / maxFuel);

    }

    /// <summary>
    /// Skipped once the bike is stopping. Side contacts push the bike 0.6 units away from the
    /// contact point along x and add roll from the normal's z, 30 degrees per unit.
    /// </summary>
    public void OnCollisionStay(Collision collision) {
        if(action == SlowingDown)
            return;
        Vector3 pos;
        Vector3 angles;
        for(i = 0; i < collision.contacts.Length; i++){
            if(collision.contacts[i].normal.x > 0.5f){
                pos = me.position;
                pos.x = collision.contacts[i].point.x + 0.6f;
                me.position = pos;
                angles = me.eulerAngles;
                angles.z = me.eulerAngles.z + collision.contacts[i].normal.z * 30;
                me.eulerAngles = angles;
            }
            if(collision.contacts[i].normal.x < -0.5f){
                pos = me.position;
                pos.x = collision.contacts[i].point.x - 0.6f;
                me.position = pos;
                angles = me.eulerAngles;
                angles.z = me.eulerAngles.z + collision.contacts[i].normal.z * -30;
                me.eulerAngles = angles;
            }
            if(collision.contacts[i].normal.z < -0.5f){
                // Lerp clamps t to 1, so a frontal contact sets speed straight to 10.
                speed = Mathf.Lerp(speed, 10, 3);
            }
        }
    }

    /// <summary>
    /// Each frontal contact on impact deals a quarter of the current speed as damage, so 7.5 per
    /// contact at speed 30.
    /// </summary>
    public void OnCollisionEnter(Collision collision){
        for(i = 0; i < collision.contacts.Length; i++)
            if(collision.contacts[i].normal.z < -0.5f){
                health.Hurt(speed * .25f);
            }
    }

    public void AddCash(int cashAdd){
        PlayerData.cash += cashAdd;
        score += cashAdd;
    }

    public void Update(){
        // The engine AudioSource follows the sound setting every frame; other code only changes
        // the pitch or plays the sound when it is enabled.
        engineS.enabled = PlayerData.sound;
        if(tire){
            Vector3 tireAngles = tire.localEulerAngles;
            // The rear tire turns 90 degrees per unit of speed per second, so 2700 degrees a
            // second at speed 30.
            tireAngles.z = tire.localEulerAngles.z + speed * Time.deltaTime * 90;
            tire.localEulerAngles = tireAngles;
        }
        if(action != null)
            action();
        // A click or tap released over an object named PauseBtn within 100 units toggles pause,
        // the same way Escape does in InGame.
        if(Input.GetMouseButtonUp(0) &&
        Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out rayHit, 100)) {
            if(rayHit.transform.name == "PauseBtn"){
                isPause = !isPause;
                joyStick.gameObject.SetActive(isMobile && !isPause);
                shootBtn.gameObject.SetActive(isMobile && !isPause);
                if(isPause)
                    pause.Show(PlayerData.cash, (int)distance);
                else pause.gameObject.SetActive(false);
            }
        }
    }

    public void LateUpdate(){
        // The hurt overlay loses 2 alpha per second, so it fades from full in about half a second
        // and is then hidden.
        if(hurtIndicator.gameObject.activeSelf){
            Color indicatorColor = hurtIndicator.color;
            indicatorColor.a = hurtIndicator.color.a - Time.deltaTime * 2;
            hurtIndicator.color = indicatorColor;
            if(hurtIndicator.color.a <= 0)
                hurtIndicator.gameObject.SetActive(false);
        }
        Vector3 headAngles = head.eulerAngles;
        // Leans the head by a quarter of the bike's roll, then turns it locally by a fifth of the
        // resulting pitch. It runs in LateUpdate, so it acts on the roll InGame set this frame.
        headAngles.x = Mathf.DeltaAngle(0, me.eulerAngles.z) * 0.25f;
        head.eulerAngles = headAngles;
        headAngles = head.localEulerAngles;
        headAngles.y = Mathf.DeltaAngle(0, head.eulerAngles.x) * 0.2f;
        head.localEulerAngles = headAngles;
        // Above 0.1 on y, any upward motion reverses the whole velocity vector, which sends the
        // bike back down.
        if(me.position.y > 0.1f){
            if(rb.velocity.y > 0)
                rb.velocity *= -1;
        }
        if(levelManager.headPart)
        if(me.position.y < levelManager.headPart.transform.position.y - 0.1f){
            rb.velocity = Vector3.zero;
            Vector3 pos = me.position;
            pos.y = levelManager.headPart.transform.position.y;
            me.position = pos;
            pos = me.position;
            pos.x = levelManager.headPart.transform.position.x;
            me.position = pos;
        }
    }

    /// <summary>
    /// Restores the on-screen controls only on mobile and hides the pause overlay.
    /// </summary>
    public void UnPause(){
        isPause = false;
        joyStick.gameObject.SetActive(isMobile);
        shootBtn.gameObject.SetActive(isMobile);
        pause.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the overlay to full alpha; LateUpdate then fades it out.
    /// </summary>
    public void Hurt(){
        hurtIndicator.gameObject.SetActive(true);
        Color indicatorColor = hurtIndicator.color;
        indicatorColor.a = 1;
        hurtIndicator.color = indicatorColor;
    }

    private void InGame(){
        Vector3 angles;
        Vector3 velocity;
        holoGui.UpdateBounty(PlayerData.cash);
        holoGui.UpdateHealth(health.health / health.maxHealth);
        holoGui.UpdateLGun(gun1.coolDown / 100, gun1.overHeat);
        dT = Time.deltaTime;
        // Fuel drops by one unit per second, so the default 100 lasts 100 seconds without pickups.
        fuel -= dT;
        holoGui.UpdateFuel(fuel / maxFuel);
        isTurning = false;
        if(Input.GetKeyDown(KeyCode.Escape)){
            isPause = !isPause;
            joyStick.gameObject.SetActive(isMobile && !isPause);
            shootBtn.gameObject.SetActive(isMobile && !isPause);
            if(isPause)
                pause.Show(PlayerData.cash, (int)distance);
            else pause.gameObject.SetActive(false);
        }
            
        targetSpeed = 30;
//Mobile Turning
        if(isMobile){
            angles = me.eulerAngles;
            // The joystick x from -1 to 1 maps to a target roll from +45 to -45 degrees. Any
            // nonzero x counts as turning, which blocks the recentring below.
            angles.z = Mathf.LerpAngle(me.eulerAngles.z, -45 * joyStick.position.x, dT * turnSpeed);
            me.eulerAngles = angles;
            isTurning = (joyStick.position.x != 0);
            targetSpeed = 30;
            if(Input.touchCount > 0)
                for(ctr = 0; ctr < Input.touchCount; ctr++)
                    if(shootBtn.HitTest(Input.touches[ctr].position)){
                        gun1.Fire(gun1.transform.eulerAngles, 999);
                        gun2.Fire(gun2.transform.eulerAngles, 999);
                        break;
                        }
        }else {
            targetSpeed = 30;
        //Key Turning
            if(Input.GetKey(KeyCode.LeftArrow)){
                isTurning = true;
                angles = me.eulerAngles;
                // Keyboard steering eases toward 45 degrees of roll at a fifth of the mobile rate,
                // so t = dT * 0.4 after the scaling in EnterGame.
                angles.z = Mathf.LerpAngle(me.eulerAngles.z, 45, dT * turnSpeed * 0.2f);
                me.eulerAngles = angles;
                }
            if(Input.GetKey(KeyCode.RightArrow)){
                isTurning = true;
                angles = me.eulerAngles;
                angles.z = Mathf.LerpAngle(me.eulerAngles.z, -45, dT * turnSpeed * 0.2f);
                me.eulerAngles = angles;
                }
            if(Input.GetKey(KeyCode.Space)){
                        gun1.Fire(gun1.transform.eulerAngles, 999);
                        gun2.Fire(gun2.transform.eulerAngles, 999);
                }
        }
        // With no steering input, roll eases back to zero at t = dT * 0.2.
        if(!isTurning){
            angles = me.eulerAngles;
            angles.z = Mathf.LerpAngle(me.eulerAngles.z, 0, dT * turnSpeed * 0.1f);
            me.eulerAngles = angles;
        }
        angles = me.eulerAngles;
        // Yaw follows roll at -0.25, and the pods pitch in opposite directions. At 20 degrees of
        // roll, yaw is -5, pod L is about 0.06 and pod R about 0.94.
        angles.y = Mathf.DeltaAngle(0, me.eulerAngles.z) * -0.25f;
        me.eulerAngles = angles;
        angles = gunPodL.localEulerAngles;
        angles.x = 0.5f - 2*Mathf.DeltaAngle(0, me.eulerAngles.z) / 90;
        gunPodL.localEulerAngles = angles;
        angles = gunPodR.localEulerAngles;
        angles.x = 0.5f + 2*Mathf.DeltaAngle(0, me.eulerAngles.z)  / 90;
        gunPodR.localEulerAngles = angles;
        velocity = rb.velocity;
        // Sideways velocity comes from roll times speed, so 20 degrees of roll at speed 30 gives x
        // = -6.
        velocity.x = Mathf.DeltaAngle(0, me.eulerAngles.z) * speed * -0.01f;
        rb.velocity = velocity;
        // Approaches the target at t = dT when the target is 20 or more, and ten times faster
        // below that.
        if(targetSpeed >= 20)
            speed = Mathf.Lerp(speed, targetSpeed, dT);
        else speed = Mathf.Lerp(speed, targetSpeed, dT * 10);
        if(countDown > 0) speed = 0;
        levelManager.speed = speed;
        levelManager.roadMat.SetFloat("_VBlur", Mathf.Clamp01(speed/50));
        // Keeps pitch within plus or minus 60 degrees; DeltaAngle maps eulerAngles into the -180
        // to 180 range first.
        if(Mathf.DeltaAngle(0, me.eulerAngles.x) > 60){
            angles = me.eulerAngles;
            angles.x = 60;
            me.eulerAngles = angles;
        }
        if(Mathf.DeltaAngle(0, me.eulerAngles.x) < -60){
            angles = me.eulerAngles;
            angles.x = -60;
            me.eulerAngles = angles;
        }
        // Either running out of health or running out of fuel ends the ride through Die.
        if(health.health <= 0)
            Die();
        if(fuel <= 0)
            Die();
        distance += speed * Time.deltaTime;
        score += speed * Time.deltaTime;
        // Finishing a segment records its score as the total score minus every earlier entry. With
        // a score of 500 and entries 200 and 150, it adds 150. Reaching checkpoint 7 starts the
        // finish stop; any earlier checkpoint shows the indicator.
        if(distanceToCheckPoint <= 0 && levelManager.currentCheckPoint < 7){
            distanceToCheckPoint = checkPointDistances[levelManager.currentCheckPoint + 1];
            totalCheckPointDistanceTravelled += checkPointDistances[levelManager.currentCheckPoint];
            currentCheckPointScore = (int)score;
            for(i = 0; i < PlayerData.scorePerCheckPoint.Count; i++)
                currentCheckPointScore -= Convert.ToInt32(PlayerData.scorePerCheckPoint[i]);
            PlayerData.scorePerCheckPoint.Add(Mathf.Floor(currentCheckPointScore));
            levelManager.currentCheckPoint++;
            if(levelManager.currentCheckPoint >= 7)
                action = SlowingDown;
            else checkPointIndicator.Show(levelManager.currentCheckPoint);
        }
        else{
            distanceToCheckPoint -= speed * Time.deltaTime;
            holoGui.UpdateDistance(
                (totalCheckPointDistanceTravelled + checkPointDistances[levelManager.currentCheckPoint] - distanceToCheckPoint)
                * 1.0f / totalDistance);
            }
        holoGui.UpdateScore(distance);
        if(engineS.enabled)
            engineS.pitch = Time.timeScale * (speed - 5 - Mathf.Abs(rb.velocity.x)*0.2f)/1.5f;
    }

    /// <summary>
    /// Fuel is capped at 100 whatever maxFuel holds.
    /// </summary>
    public void AddFuel(float fuelAdd){
        fuel += fuelAdd;
        if(fuel > 100)
            fuel = 100;
    }

    /// <summary>
    /// Handles two kinds of stop. After death or an empty tank, targetSpeed drops 10 per second.
    /// After the last checkpoint, the Stop animation drives targetSpeed to zero and lifts the ride
    /// up to 0.06. dT here is the value InGame last set, because this method does not update it.
    /// </summary>
    private void SlowingDown(){
        Vector3 angles;
        if(health.health <= 0 || fuel <= 0){
            if(targetSpeed > 0)
                targetSpeed -= Time.deltaTime * 10;
            speed = Mathf.Lerp(speed, targetSpeed, dT*10);
        }else{
            ride.animation.Play("Stop");
            targetSpeed = Mathf.Lerp(targetSpeed, 0, Mathf.Clamp01(ride.animation["Stop"].normalizedTime * 1.25f));
            Vector3 ridePos = ride.transform.localPosition;
            ridePos.y = 0.06f * Mathf.Clamp01(ride.animation["Stop"].normalizedTime * 1.25f);
            ride.transform.localPosition = ridePos;
            speed = targetSpeed;
        }
        levelManager.speed = speed;
        // Once stopped, the score is stored. Death freezes time, saves the reached checkpoint as
        // the level and shows game over once. A finish waits until Stop is past 90%, then freezes
        // time, shows the finished screen and saves.
        if(targetSpeed <= 0){
            PlayerData.score = (int)score;
            if(health.health <= 0 || fuel <= 0)
            {
                Time.timeScale = levelManager.speed = speed = 0;
                PlayerData.currentLevel = levelManager.currentCheckPoint;
                if(!gameOver.gameObject.activeSelf)
                {
                    gameOver.gameObject.SetActive(true);
                    PlayerData.Save(null);
                }
            }
            else
            {
                if(!finished.gameObject.activeSelf &&
                    ride.animation["Stop"].normalizedTime > 0.9f){
                    Time.timeScale = 0;
                    finished.gameObject.SetActive(true);
                    PlayerData.Save(null);
                }
            }
        }
        angles = me.eulerAngles;
        angles.z = Mathf.LerpAngle(me.eulerAngles.z, 0, dT * turnSpeed * 0.1f);
        me.eulerAngles = angles;
        Vector3 fxVelocity = deathFX.worldVelocity;
        fxVelocity.z = -targetSpeed;
        deathFX.worldVelocity = fxVelocity;
        Vector3 velocity = rb.velocity;
        velocity.x = Mathf.DeltaAngle(0, me.eulerAngles.z) * speed * -0.01f;
        rb.velocity = velocity;
        // While health remains, the roll is eased further toward zero at a slow fixed rate.
        if(health.health > 0){
            angles = me.eulerAngles;
            angles.z = Mathf.LerpAngle(me.eulerAngles.z, 0, Time.deltaTime * 0.25f);
            me.eulerAngles = angles;
        }
    }

    /// <summary>
    /// Refills health and fuel and returns to InGame. InGame resets targetSpeed to 30 on its first
    /// frame, so the bike accelerates again from the speed it has.
    /// </summary>
    public void Respawn(){
        crossHair.SetActive(true);
        holoGui.UpdateContinue(PlayerData.continues);
        health.health = health.maxHealth;
        fuel = maxFuel;
        if(deathFX)
            deathFX.gameObject.SetActive(false);
        joyStick.gameObject.SetActive(isMobile);
        shootBtn.gameObject.SetActive(isMobile);
        if(engineS.enabled)
            engineS.Play();
        action = InGame;
    }

    /// <summary>
    /// The death effect appears only when health is gone, not for an empty tank. Switching to
    /// SlowingDown stops input handling because InGame no longer runs.
    /// </summary>
    private void Die(){
        checkPointIndicator.gameObject.SetActive(false);
        if(deathFX){
            if(health.health <= 0)
                deathFX.gameObject.SetActive(true);
            joyStick.gameObject.SetActive(false);
            shootBtn.gameObject.SetActive(false);
        }
        crossHair.SetActive(false);
        Vector3 tireAngles = tire.localEulerAngles;
        tireAngles.z = tire.localEulerAngles.z + speed * Time.deltaTime * 90;
        tire.localEulerAngles = tireAngles;
        if(engineS.enabled)
            engineS.Stop();
        action = SlowingDown;
        if(SplashScreen._flurryAgent != null)
            SplashScreen._flurryAgent.logEvent("Player Die");
    }
}
