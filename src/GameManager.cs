/*
 * Spawns an enemy from the pool every five seconds while enemyParent holds fewer than eight
 * children. Pooled enemies are reparented to their pool, so they no longer count.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public Transform player;
    public Pool enemyPool;
    public Pool enemyBulletPool;
    public float timer;
    public Transform enemyParent;
    void Start()
    {
        // Starting at 5 makes the first spawn happen on the first frame.
        timer = 5f;
    }

    void Update()
    {
        timer += Time.deltaTime;
        if(timer >= 5f && enemyParent.childCount < 8)
        {
            GenerateEnemy();
            timer = 0f;
        }
    }
    void GenerateEnemy()
    {
        // Spawn positions fall within ±50 on x and z, at height 20.
        Vector3 posi = new Vector3((Random.value - 0.5f) * 100f, 20f, (Random.value - 0.5f) * 100f);
        enemyPool.Get(posi, Quaternion.identity, enemyParent);
    }
}
