/*
 * Reactivates the player one second after it becomes inactive in the hierarchy.
 */
using UnityEngine;

public class MA_PlayerSpawnerControl : MonoBehaviour
{
    public GameObject Player;

    private float nextSpawnTime;

    private void Awake()
    {
        useGUILayout = false;

        nextSpawnTime = -1;
    }

    private bool PlayerActive
    {
        get { return Player.activeInHierarchy; }
    }

    private void Update()
    {
        if (! PlayerActive)
        {
            // -1 marks that no respawn timer is running, so the delay is measured from the first
            // inactive frame.
            if (nextSpawnTime < 0)
                nextSpawnTime = Time.time + 1;

            if (Time.time >= nextSpawnTime)
            {
                Player.SetActive(true);
                nextSpawnTime = -1;
            }
        }
    }
}
