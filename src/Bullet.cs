using UnityEngine;

public class Bullet : MonoBehaviour
{
    public float speed;
    public float volume;
    public bool hasShot;
    public Pool pool;
    public string poolName;
    private void OnEnable()
    {
        // Pooled bullets are re-enabled on reuse, so shot state and volume reset here; the pool is
        // looked up by name each time.
        hasShot = false; volume = 0;
        pool = GameObject.Find(poolName).GetComponent<Pool>();
    }
    void Start()
    {
        
    }

    void Update()
    {
        if (hasShot) { transform.Translate(0, 0, speed * Time.deltaTime); }
    }
    private void OnTriggerEnter(Collider other)
    {
        // Only a shot bullet returns; one still growing stays with its owner.
        if (hasShot) { pool.Put(transform); }
    }
}
