/*
 * Drives one pooled enemy that turns toward the player every frame, grows a bullet at its muzzle
 * point, and fires it once the bullet reaches a randomly chosen size. As its HP falls, the enemy
 * shrinks. HPChange records damage, and HPHandle applies the resize on the next Update. Dead fires
 * any half-grown bullet and then returns the enemy to its pool.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public GameManager gm;
    public Transform target;
    public Transform bulletPosi;
    public Pool pool;
    public Pool enemyPool;
    public float nextBulletDiameter;
    public bool isGeneratingBullet;
    public Transform bullet;
    public float bulletVolume;
    public float bulletVolumeRatio;
    public float maxHP;
    public float hp;
    public bool onHPChange;
    public float initialVolume;
    /// <summary>
    /// This runs on every activation, including reuse from the pool, so it restores full size and
    /// HP. A scale of 2 gives radius 1, which makes initialVolume equal to PI.
    /// </summary>
    private void OnEnable()
    {
        // Detaching the muzzle point while the body rescales keeps the muzzle's world position and
        // size unchanged.
        bulletPosi.parent = null;
        transform.localScale = new Vector3(2f, 2f, 2f);
        bulletPosi.parent = transform;
        float radius = transform.localScale.x / 2f;
        initialVolume = Mathf.PI * radius * radius * radius;
        hp = maxHP;
        isGeneratingBullet = false;
    }
    /// <summary>
    /// Start runs only once per object, so a pooled enemy keeps these references across reuses.
    /// </summary>
    void Start()
    {
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        target = gm.player;
        pool = gm.enemyBulletPool;
        enemyPool = gm.enemyPool;
    }
    void Update()
    {
        transform.forward = target.position - transform.position;
        HPHandle();
        if (isGeneratingBullet)
        {
            // Volume grows linearly with time, and the diameter follows its cube root.
            if (bullet.localScale.x < nextBulletDiameter)
            {
                float additionVolume = bulletVolumeRatio * Time.deltaTime;
                bulletVolume += additionVolume;
                float newDiameter = 2f * Mathf.Pow(bulletVolume / Mathf.PI, 1f / 3f);
                bullet.localScale = new Vector3(newDiameter, newDiameter, newDiameter);
            }
            else
            {
                // Unparenting lets the bullet fly on its own. bulletPosi then serves as the marker
                // for holding no bullet.
                bullet.parent = null;
                bullet.GetComponent<Bullet>().volume = bulletVolume;
                bullet.GetComponent<Bullet>().hasShot = true;
                bullet = bulletPosi;
                isGeneratingBullet = false;
            }
        }
        else
        {
            isGeneratingBullet = true;
            // The target diameter is drawn from 0.25 up to 1.
            nextBulletDiameter = 0.25f + Random.value * 0.75f;
            bullet = pool.Get(bulletPosi.position, bulletPosi.rotation, transform);
            // Through the formula above, this volume gives 2 * 0.001^(1/3) = 0.2, which matches
            // the starting scale.
            bulletVolume = 0.003141593f;
            bullet.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        }
    }
    public void Dead()
    {
        // A bullet that is still growing is fired, so it keeps flying instead of being deactivated
        // along with the enemy.
        if (isGeneratingBullet)
        {
            bullet.parent = null;
            bullet.GetComponent<Bullet>().volume = bulletVolume;
            bullet.GetComponent<Bullet>().hasShot = true;
            bullet = bulletPosi;
            isGeneratingBullet = false;
        }
        enemyPool.Put(transform);

    }
    public void HPChange(float amount)
    {
        if(amount != 0) { onHPChange = true; hp += amount; }
        // Only a strictly negative HP kills the enemy. An hp of exactly 0 leaves it alive.
        if(hp < 0) { hp = 0; Dead(); }
    }
    private void HPHandle()
    {
        if (onHPChange)
        {
            onHPChange = false;
            bulletPosi.parent = null;
            // Diameter scales with the cube root of the HP fraction. At half HP a size-2 enemy
            // becomes 2 * 0.5^(1/3), about 1.59, and it is never smaller than 0.2.
            float newDiameter = 2f * Mathf.Pow(hp / maxHP * initialVolume / Mathf.PI, 1f / 3f);
            if (newDiameter < 0.2f) { newDiameter = 0.2f; }
            transform.localScale = new Vector3(newDiameter, newDiameter, newDiameter);
            bulletPosi.parent = transform;
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "PlayerBullet")
        {
            // Damage equals the volume of the bullet that hits.
            HPChange(-other.GetComponent<Bullet>().volume);
        }
    }
}
