/*
 * While enabled, spawns one or two enemies at random intervals of 0.3 to 0.7 seconds, scattered
 * horizontally around the spawner.
 */
using System;
using UnityEngine;

public class MA_EnemySpawner : MonoBehaviour
{
    public GameObject Enemy;

    public bool spawnerEnabled;

    private Transform trans;
	private float nextSpawnTime;

    private void Awake()
    {
        useGUILayout = false;

        trans = transform;
		
		nextSpawnTime = Time.time + UnityEngine.Random.Range(0.3f, 0.7f);
    }

    private void Update()
    {
      if (!spawnerEnabled) return;

      if (Time.time >= nextSpawnTime) {
          var spawnPos = trans.position;
          // The integer form excludes the maximum, so this gives 1 or 2.
          var count = UnityEngine.Random.Range(1, 3);
          for (var i = 0; i < count; i++)
          {
              // Each x is drawn within 6 of the previous enemy's x rather than the spawner's, so a
              // second enemy can land up to 12 away.
              spawnPos.x = UnityEngine.Random.Range(spawnPos.x - 6, spawnPos.x + 6);
              Instantiate(Enemy, spawnPos, Enemy.transform.rotation);
          }

          nextSpawnTime = Time.time + UnityEngine.Random.Range(0.3f, 0.7f);
      }
    }
}
