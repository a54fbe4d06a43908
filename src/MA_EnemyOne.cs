using System;
using UnityEngine;

public class MA_EnemyOne : MonoBehaviour
{
    /// <summary>
    /// The Explosion Particle Effect prefab.
    /// </summary>
    public GameObject ExplosionParticlePrefab;
    private Transform trans;
    private float speed;
    private float horizSpeed;

    private void Awake()
    {
        useGUILayout = false;

        trans = transform;

        // Speeds in units a second, applied each frame with that frame's deltaTime.
        speed = UnityEngine.Random.Range(-3, -8);

        horizSpeed = UnityEngine.Random.Range(-3, 3);
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Spawns an explosion on every collision; the laser destroys the enemy.
        Instantiate(ExplosionParticlePrefab, trans.position, Quaternion.identity);
    }

    private void Update()
    {
        var pos = trans.position;
        pos.x += horizSpeed * Time.deltaTime;
        pos.y += speed * Time.deltaTime;
        trans.position = pos;
        trans.Rotate(Vector3.down * 300 * Time.deltaTime);

        // Removed once below y = -5.
        if (trans.position.y < -5)
            Destroy(gameObject);
    }
}
