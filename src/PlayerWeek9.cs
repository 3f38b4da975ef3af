/*
 * Runs a first-person player. Mouse look and Rigidbody movement come first in each Update,
 * followed by the two fire buttons. Each button charges its own bullet from a shared energy pool
 * and fires it on release, aimed at a spot marker that a raycast places on the nearest surface.
 * Energy refills only while neither button is held. The body shrinks with HP, and the scene
 * reloads once HP drops below zero.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerWeek9 : MonoBehaviour
{
    Rigidbody rigi;
    public float moveSpeedMultiplier;
    public float runMutiplier;
    public float moveSpeed;
    float currentMoveSpeed;
    public KeyCode runKey = KeyCode.LeftShift;
    public KeyCode jumpKey = KeyCode.Space;
    public float jumpForce;
    Camera mainCamera;
    public float maxCameraAngle;
    public float cameraSensitivity;
    private float cameraRotationX;
    Vector3 originalPosi;
    bool onTheGround;

    public Transform aim;
    public Transform bulletPosiLeft;
    public Transform bulletPosiRight;
    public Pool pool;
    public float bulletLeftVolume;
    public float bulletRightVolume;
    public float bulletVolumeRatio;
    public float maxEnergy;
    public float currentEnergy;
    public float minBulletEnergy;
    public Transform bulletLeft;
    public Transform bulletRight;
    public Transform spot;
    public Vector3 spotNormalScale;
    public Transform energyUI;
    public Transform playerBody;

    public float maxHP;
    public float hp;
    public bool onHPChange;
    public float initialVolume;
    private void Awake()
    {
        rigi = GetComponent<Rigidbody>();
        // The camera must be the first child of the player.
        mainCamera = transform.GetChild(0).GetComponent<Camera>();
        currentMoveSpeed = moveSpeed;
        originalPosi = transform.position;
        moveSpeedMultiplier = 1f;
        minBulletEnergy = 0.008f;
        currentEnergy = maxEnergy;
        spotNormalScale = spot.localScale;
        // For a uniform scale this is the diameter cubed, so HPHandle gets a diameter back from a
        // cube root.
        initialVolume = transform.localScale.x * transform.localScale.y * transform.localScale.z;
        hp = maxHP;
    }
    private void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }
    private void Update()
    {
        Move();
        Settings();
        AimingLeft();
        AimingRight();
        AimingSpot();
        UISystem();
        EnergyHandle();
        HPHandle();
    }
    public void HPChange(float amount)
    {
        if (amount != 0) { onHPChange = true; hp += amount; }
        // Only a strictly negative HP reloads the scene.
        if(hp < 0f) { hp = 0; SceneManager.LoadScene(0); }
    }
    private void HPHandle()
    {
        if (onHPChange)
        {
            onHPChange = false;
            // Detaching the muzzle points and the camera keeps their world positions and sizes
            // while the body is resized.
            bulletPosiLeft.parent = null;
            bulletPosiRight.parent = null;
            mainCamera.transform.parent = null;
            // For example, with a scale of 1 at half HP, the diameter becomes 0.5^(1/3), about
            // 0.79.
            float newDiameter = Mathf.Pow(hp / maxHP * initialVolume, 1f / 3f);
            if (newDiameter < 0.1f) { newDiameter = 0.1f; }
            transform.localScale = new Vector3(newDiameter, newDiameter, newDiameter);
            bulletPosiLeft.parent = transform;
            bulletPosiRight.parent = transform;
            mainCamera.transform.parent = transform;
        }
    }
    private void EnergyHandle()
    {
        if(Input.GetMouseButton(0) == false && Input.GetMouseButton(1) == false)
        {
            // Energy comes back at 1 per second. Once it reaches maxEnergy it is set to exactly
            // maxEnergy.
            if (currentEnergy < maxEnergy) { currentEnergy += 1f * Time.deltaTime; }
            else { currentEnergy = maxEnergy; }
        }
    }
    private void UISystem()
    {
        // The UI diameter is the cube root of the energy fraction, so one eighth of full energy
        // shows at scale 0.5.
        float diameter = Mathf.Pow(currentEnergy / maxEnergy, 1f / 3f);
        energyUI.localScale = new Vector3(diameter, diameter, diameter);
        energyUI.Rotate(0f, 120f * Time.deltaTime, 0f, Space.World);
    }
    void AimingSpot()
    {
        // RaycastAll returns hits in no set order, so the loop picks the nearest one. If nothing
        // lies within 200 units, the spot stays where it was.
        RaycastHit[] hits = Physics.RaycastAll(mainCamera.transform.position, aim.position - mainCamera.transform.position, 200f);
        if(hits.Length != 0)
        {
            RaycastHit minHit = hits[0];
            for (int i = 0; i < hits.Length; i++)
            {
                if(hits[i].distance < minHit.distance) { minHit = hits[i]; }
            }
            spot.position = minHit.point;
            spot.forward = minHit.normal;
            // Scaling by distance keeps the marker's apparent size steady. At 20 units it is twice
            // its normal scale.
            spot.localScale = spotNormalScale * (minHit.distance / 10f);
        }
    }
    void AimingLeft()
    {
        // Pressing the button spends minBulletEnergy. That starting volume of 0.008 has a cube
        // root of 0.2, which matches the starting scale.
        if (Input.GetMouseButtonDown(0) && currentEnergy >= minBulletEnergy)
        {
            currentEnergy -= minBulletEnergy;
            // Parenting the bullet to the player makes a held bullet move with the player. The
            // spawned bullet is aimed at the spot because Bullet flies along its local z.
            bulletLeft = pool.Get(bulletPosiLeft.position, bulletPosiLeft.rotation, transform);
            bulletLeft.forward = spot.position - bulletLeft.position;
            bulletLeftVolume = minBulletEnergy;
            bulletLeft.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        }
        // While the button is held, the bullet grows only when there is enough energy for this
        // frame's increment. Otherwise it stays held at its current size.
        if (Input.GetMouseButton(0) && bulletLeft != bulletPosiLeft)
        {
            bulletLeft.forward = spot.position - bulletLeft.position;
            float additionVolume = bulletVolumeRatio * Time.deltaTime;
            if (currentEnergy >= additionVolume)
            {
                bulletLeftVolume += additionVolume;
                currentEnergy -= additionVolume;
                float newDiameter = Mathf.Pow(bulletLeftVolume, 1f / 3f);
                bulletLeft.localScale = new Vector3(newDiameter, newDiameter, newDiameter);
            }
        }
        if (Input.GetMouseButtonUp(0) && bulletLeft != bulletPosiLeft)
        {
            // On release the bullet is detached, given its volume as damage, and set flying.
            // bulletLeft then goes back to the marker for holding no bullet.
            bulletLeft.parent = null;
            bulletLeft.GetComponent<Bullet>().volume = bulletLeftVolume;
            bulletLeft.GetComponent<Bullet>().hasShot = true;
            bulletLeft = bulletPosiLeft;
        }
    }
    void AimingRight()
    {
        // This mirrors AimingLeft for the right mouse button, with its own bullet and muzzle but
        // the same shared energy.
        if (Input.GetMouseButtonDown(1) && currentEnergy >= minBulletEnergy)
        {
            currentEnergy -= minBulletEnergy;
            bulletRight = pool.Get(bulletPosiRight.position, bulletPosiRight.rotation, transform);
            bulletRight.forward = spot.position - bulletRight.position;
            bulletRightVolume = minBulletEnergy;
            bulletRight.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        }
        if (Input.GetMouseButton(1) && bulletRight != bulletPosiRight)
        {
            bulletRight.forward = spot.position - bulletRight.position;
            float additionVolume = bulletVolumeRatio * Time.deltaTime;
            if (currentEnergy >= additionVolume)
            {
                bulletRightVolume += additionVolume;
                currentEnergy -= additionVolume;
                float newDiameter = Mathf.Pow(bulletRightVolume, 1f / 3f);
                bulletRight.localScale = new Vector3(newDiameter, newDiameter, newDiameter);
            }
        }
        if (Input.GetMouseButtonUp(1) && bulletRight != bulletPosiRight)
        {
            bulletRight.parent = null;
            bulletRight.GetComponent<Bullet>().volume = bulletRightVolume;
            bulletRight.GetComponent<Bullet>().hasShot = true;
            bulletRight = bulletPosiRight;
        }
    }
    void Settings()
    {
        if (Input.GetKeyDown(KeyCode.R)) { SceneManager.LoadScene(0); }
        if (Input.GetKeyDown(KeyCode.Escape)) { Application.Quit(); }
    }
    private void Move()
    {
        // Each frame the horizontal velocity is replaced while vertical velocity is kept.
        // ClampMagnitude stops diagonal input from moving faster than straight input.
        if (Input.GetKey(runKey)) { currentMoveSpeed = runMutiplier * moveSpeed; }
        else { currentMoveSpeed = moveSpeed; }
        transform.Rotate(0, Input.GetAxis("Mouse X") * cameraSensitivity, 0);
        // Pitch is stored separately and clamped, then applied to the camera along with the
        // camera's current yaw.
        cameraRotationX -= Input.GetAxis("Mouse Y") * cameraSensitivity;
        cameraRotationX = Mathf.Clamp(cameraRotationX, -maxCameraAngle, maxCameraAngle);
        mainCamera.transform.eulerAngles = new Vector3(cameraRotationX, mainCamera.transform.eulerAngles.y, 0);   
        rigi.velocity = new Vector3(0, rigi.velocity.y, 0) + (Vector3.ClampMagnitude((transform.forward * Input.GetAxis("Vertical") + transform.right * Input.GetAxis("Horizontal")), 1) * currentMoveSpeed * moveSpeedMultiplier);
        if (onTheGround && Input.GetKeyDown(jumpKey)) { rigi.velocity += new Vector3(0, jumpForce, 0); }
    }
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Ground") { onTheGround = true; }
    }
    private void OnCollisionStay(Collision collision)
    {
        // Stay sets the flag again on each physics step. So leaving one Ground collider while
        // still touching another is corrected on the next step.
        if (collision.gameObject.tag == "Ground") { onTheGround = true; }
    }
    private void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.tag == "Ground") { onTheGround = false; }
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "EnemyBullet")
        {
            // Damage equals the volume of the enemy bullet that hits.
            HPChange(-other.GetComponent<Bullet>().volume);
        }
    }
}
