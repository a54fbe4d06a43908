using UnityEngine;

// Simple handler that destroys particle's with no particles left in the system.
public class MA_DestroyFinishedParticle : MonoBehaviour
{
    private ParticleSystem particles;
    
    private void Awake()
    {
        useGUILayout = false;

        particles = GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        // IsAlive also counts child systems, so the object remains until all of them finish.
        if (!particles.IsAlive())
            Destroy(gameObject);
    }
}
