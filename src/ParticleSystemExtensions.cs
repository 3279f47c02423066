/*
 * Extension methods that turn a particle system's emission on or off and read whether it is on.
 */
using UnityEngine;

public static class ParticleSystemExtensions
{
    public static void EnableEmission(this ParticleSystem particleSystem, bool enabled)
    {
        // The emission module is a struct handle onto the live system, so setting enabled on this
        // local still changes the particle system.
        ParticleSystem.EmissionModule emission = particleSystem.emission;
        emission.enabled = enabled;
    }
    
    public static bool GetEmissionEnabled(this ParticleSystem particleSystem)
    {
        return particleSystem.emission.enabled;
    }
}
