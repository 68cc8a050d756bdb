using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Steers bubble particles toward nearby enemies and turns each one into a hit once it gets within
/// 2 units.
/// </summary>
public class Bubbly : MonoBehaviour
{
    public Explosion explosion;
    public ParticleSystem system;
    public ParticleSystem pop;
    private static ParticleSystem.Particle[] particles = new ParticleSystem.Particle[1000];
    
    public List<Enemy> closestEnemies;
    public float travelSpeed = 1;
    public float travelVelocity = 20;
    public float maxDistance = 20;
    public int damage = 6;
    public float registerEnemyRadius = 50;

    private void OnEnable()
    {
        particles = new ParticleSystem.Particle[1000];
        closestEnemies = new List<Enemy>();
    }
    private void Update()
    {
        if (explosion == null)
            explosion = GetComponent<Explosion>();

        int alive = system.GetParticles(particles);

        List<ParticleSystem.Particle> finalParticles = new List<ParticleSystem.Particle>();
        // The candidate list is filled only while empty and is reset on enable. While it holds any
        // enemy, others that come within registerEnemyRadius are not added.
        if(closestEnemies.Count == 0)
        {
            for (int e = 0; e < Enemy.activeEnemies.Count; e++)
            {
                if (Enemy.activeEnemies[e] && !Enemy.activeEnemies[e].dead && !Enemy.activeEnemies[e].isAlly && Vector3.Distance(transform.position, Enemy.activeEnemies[e].GetCenter()) < registerEnemyRadius)
                {
                    closestEnemies.Add(Enemy.activeEnemies[e]);
                }
            }
        }
        for (int i = 0; i < alive; i++)
        {
            var particle = particles[i];
            Enemy nearest = null;
            // Enemies 10000 or more units away are never picked.
            float nearestDist = 10000;
            for(int o = 0; o < closestEnemies.Count; o++)
            {
                if (!closestEnemies[o])
                    continue;
                var dist = Vector3.Distance(particle.position, closestEnemies[o].GetCenter());
                if(closestEnemies[o] && dist < nearestDist)
                {
                    nearestDist = dist;
                    nearest = closestEnemies[o];
                }
            }
            bool alreadyAdded = false;
            if(nearest)
            {
                var position = nearest.GetCenter();
                var distance = Vector3.Distance(position, particle.position);
                var enemyQty = Mathf.Min(closestEnemies.Count, 5);
                

                // Homing starts only once the particle has under 3 seconds of life left and the
                // enemy is within maxDistance.
                if(particle.remainingLifetime < 3 && distance < maxDistance)
                {
                    alreadyAdded = true;
                    if (distance > 2)
                    {
                        // Velocity eases toward travelVelocity in the enemy's direction; a larger
                        // travelSpeed turns faster.
                        particle.velocity = Vector3.Lerp(particle.velocity, (position - particle.position).normalized * travelVelocity, Time.deltaTime * travelSpeed);
                        finalParticles.Add(particle);
                    }
                    else
                    {
                        // Left out of finalParticles, so SetParticles removes it.
                        particle.remainingLifetime = 0;
                        pop.transform.position = particle.position;
                        pop.Play();
                        HitEvent h = new HitEvent(
                            nearest, 
                            Player.singlePlayer, 
                            damage, 
                            (position - particle.position).normalized, 
                            particle.position, 
                            HITWEIGHT.Default, 
                            HitEvent.DAMAGETYPE.UMAMI, null, null, HitEvent.AFFLICTIONTYPE.NONE, 0, 0, 1, HitboxTag.ShellAbility);
                        // Alternates 0 and 1 by particle index, so about half the impacts deal
                        // poise damage.
                        h.poiseDamageOverride = i % 2;
                        nearest.RegisterHitEvent(h);
                        AudioManager.PlayOneShot("ShellAbilities/Bubbly_Impact", particle.position);
                    }
                }
            }
            if (!alreadyAdded)
            {
                // Particles about to expire pop with the impact effect and sound instead of fading
                // out.
                if (particle.remainingLifetime < 0.1f)
                {
                    particle.remainingLifetime = 0;
                    pop.transform.position = particle.position;
                    pop.Play();
                    AudioManager.PlayOneShot("ShellAbilities/Bubbly_Impact", particle.position);
                }
                else
                    finalParticles.Add(particle);
            }
        }
        // Only particles in finalParticles are written back; all others are removed.
        system.SetParticles(finalParticles.ToArray());
        alive = finalParticles.Count;
    }
}
