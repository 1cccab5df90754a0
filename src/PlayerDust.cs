/*
 * Drives the player's dust particles. The ride systems stop on Jump and restart on LandEffect,
 * which also plays the jump burst. Color and size go to every system.
 */
using UnityEngine;

public class PlayerDust : MonoBehaviour {

    public ParticleSystem[] smokeRide;
    public ParticleSystem smokeJump;

    // Use this for initialization
    void Start () {
        // Registers itself on the shared engine object so other code can call these effects.
        GameUtilities.engine.dustScript = this;
        foreach (ParticleSystem p in smokeRide)
        {
            p.Play();
        }
	}

    public void UpdateColor(Color c)
    {
        foreach (ParticleSystem p in smokeRide)
        {
            p.startColor = c;
        }
        smokeJump.startColor = c;
    }

    public void UpdateSize(float size)
    {
        foreach (ParticleSystem p in smokeRide)
        {
            p.startSize = size;
            // Size zero also stops the ride systems, but LandEffect replays them regardless.
            if(size == 0)
            {
                p.Stop();
            }
        }
        smokeJump.startSize = size;
    }

    public void LandEffect()
    {
        foreach (ParticleSystem p in smokeRide)
        {
            p.Play();
        }
        smokeJump.Play();
    }

    public void Jump()
    {
        foreach (ParticleSystem p in smokeRide)
        {
            p.Stop();
        }
    }
}
