/*
 * Per-entity component that owns status effect instances. allEffects holds every added instance.
 * currentEffects is the active subset rebuilt by RecalculateEffects: every stackable instance,
 * plus one winner per effect name for the rest. Each frame, time advances for all instances, but
 * UpdateEffect runs only for current ones, and destroyed ones are removed. Apply and Remove fire
 * only for the first and last instance of a name, while Stack and Unstack fire per instance. The
 * component also owns a lazily created stealth decoy and a keyed particle registry.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

public class EntityStatusEffects : MonoBehaviour
{
    private Entity entity;

    /// <summary>
    /// Effects of the same kind are matched by ToString(), not by reference or type.
    /// </summary>
    private List<StatusEffect> allEffects = new();
    public List<StatusEffect> currentEffects = new();
    
    [ReadOnly]
    [SerializeField] protected int TotalEffectCount;
    [ReadOnly]
    [SerializeField] protected int ActiveEffectCount;

    public bool juggernaut; //Cannot be staggered
    public bool drunkenClaw; //Melee damage increased
    public bool pocketShell; //Avoid shell being destroyed
    public bool fortified; //Armor Even if status doesn't have shell
    public bool morningBuzz; //Healing/Shield Charge Time Reduced
    public bool stealth; //Not targetable for specific time
    public bool probiotic; //Passive MP Regen
    public bool elusivePrey; //Invincible
    public bool chumInTheWater; //Damage Increase (with passive status)
    public bool chumInTheWaterEating;
    public bool spectralShell;
    public bool anotherChance;
    
    private Character _stealthDecoyCharacter;
    [ReadOnly]
    public bool sludged = false;
    public Sludge.SLUDGEDEPTH sludgeDepth { get; set; }
    public Dictionary<string, ParticleSystem> statusParticleDictionary = new Dictionary<string, ParticleSystem>();

    public Character stealthDecoyCharacter
    {
        get
        {
            // Created on first access. Unity's null check treats a destroyed decoy as null, so
            // after DestroyDecoy the next access builds a new one.
            if (_stealthDecoyCharacter == null)
            {
                var characterGO = new GameObject(name + "'s decoy");
                _stealthDecoyCharacter = characterGO.AddComponent<Character>();
                _stealthDecoyCharacter.statusEffects.stealth = true;
            }
            return _stealthDecoyCharacter;
        }
    }

    private void OnDestroy()
    {
        if (_stealthDecoyCharacter)
        {
            Destroy(_stealthDecoyCharacter.gameObject);
        }
    }

    void Awake()
    {
        entity = GetComponent<Entity>();
    }

    // Update is called once per frame
    void Update()
    {
        UpdateEffects();
    }

    public void ClearAllStatusEffects()
    {
        // Iterates backwards because RemoveStatusEffect deletes from this list.
        for (int i = allEffects.Count - 1; i >= 0; i--)
        {
            StatusEffect effect = allEffects[i];
            RemoveStatusEffect(effect);
        }
    }

    private void UpdateEffects()
    {
        // Backwards so removal during the loop skips nothing. Instances shadowed by a same-name
        // winner still count down but don't get UpdateEffect.
        for (int i = allEffects.Count - 1; i >= 0; i--)
        {
            if (allEffects[i].destroyed) RemoveStatusEffect(allEffects[i]);
            else 
            {
                allEffects[i].UpdateTime(entity);
                if (currentEffects.Contains(allEffects[i])) allEffects[i].UpdateEffect(entity);
            }
        }
    }

    public StatusEffect AddStatusEffect(StatusEffect effect)
    {
        // Adding the same instance twice returns null. A different instance of the same kind is
        // accepted.
        if (!allEffects.Contains(effect))
        {
            bool found = false;
            foreach (StatusEffect s in allEffects)
            {
                if (s.ToString() == effect.ToString())
                {
                    found = true;
                    break;
                }
            }
            // Apply runs only for the first instance of its name, but Stack runs for every
            // instance. A second ChumInTheWater therefore only plays its pickup effect.
            if (!found) effect.Apply(entity);
            effect.Stack(entity);
            // Hit handlers in the effects check affectedEntities, so this enables their bonuses
            // for this entity.
            effect.affectedEntities.Add(entity);
            allEffects.Add(effect);
            
            RecalculateEffects();
            return effect;
        }
        else
        {
            return null;
        }
    }

    public string PrintEffects()
    {
        string s = "CURRENT EFFECTS\n";
        foreach (StatusEffect effect in currentEffects)
        {
            s += effect.ToString() + "\n";
        }

        s += "ALL EFFECTS\n";
        foreach (StatusEffect effect in allEffects)
        {
            s += effect.ToString() + "\n";
        }
        return s;
    }

    public void RemoveStatusEffect(StatusEffect effect)
    {
        if (allEffects.Contains(effect))
        {
            allEffects.Remove(effect);
            effect.affectedEntities.Remove(entity);
            // Unstack runs per instance. Remove runs below only when no instance of that name
            // remains.
            effect.Unstack(entity);

            bool found = false;
            foreach (StatusEffect s in allEffects)
            {
                if (s.ToString() == effect.ToString())
                {
                    found = true;
                    break;
                }
            }
            
            if(!found) effect.Remove(entity);

            RecalculateEffects();
        }
    }

    /// <summary>
    /// Currently just adds the passed particle to a list contained within this Status effect.
    /// </summary>
    /// <param name="key"></param> A key to associate with the particle so it's easier to reference later on
    /// <param name="value"></param> The particle to add to the status effect's dictionary.
    public void AddParticle(string key, ParticleSystem value)
    {
        // The first particle registered under a key is kept, and later ones with the same key are
        // ignored.
        if (!statusParticleDictionary.ContainsKey(key))
            statusParticleDictionary.Add(key, value);
    }
    
    public void RemoveParticle(string key)
    {
        if (statusParticleDictionary.TryGetValue(key, out var particle))
        {
            particle.Stop();
            statusParticleDictionary.Remove(key);
        }
        
    }

    void RecalculateEffects()
    {
        currentEffects.Clear();
        
        for (int i = 0; i < allEffects.Count; i++)
        {
            StatusEffect effect = allEffects[i];
            
            // Stackable instances are always active.
            if(effect.stackable) {
                currentEffects.Add(allEffects[i]);
                continue;
            }
            StatusEffect lastEffect = null;
            bool found = false;
            string str = effect.ToString();
            foreach (StatusEffect s in currentEffects)
            {
                if (s.ToString() == str)
                {
                    lastEffect = s;
                    found = true;
                    break;
                }
            }
            // For non-stackable kinds, a later instance replaces the kept one if the later one
            // doesn't decay, or if the kept one has less time left. For example, kept 2 s vs new 5
            // s means the new one wins, while kept 2 s vs new 1 s keeps the old one.
            if (!found)
                currentEffects.Add(effect);
            else if (!effect.decayOverTime || lastEffect.decayTime < effect.decayTime)
            {
                currentEffects.Remove(lastEffect);
                currentEffects.Add(effect);
            }
        }

        ActiveEffectCount = currentEffects.Count;
        TotalEffectCount = allEffects.Count;
        
        UpdateStatusBools();
        // The entity is notified only after both lists and counters are rebuilt.
        entity.UpdateStatusEffects();
    }

    public void UpdateStatusBools()
    {
    }

    public StatusEffect GetFirstEffectOfType(System.Type type)
    {
        for (int i = 0; i < currentEffects.Count; i++)
        {
            // Searches only currentEffects, so shadowed duplicates are never returned. For a
            // non-stackable kind this finds at most one.
            if (currentEffects[i].ToString() == type.ToString())
            {
                return currentEffects[i];
            }
        }
        return null;
    }
    
    public List<StatusEffect> GetAllEffectsOfType(System.Type type)
    {
        List<StatusEffect> list = new List<StatusEffect>();
        for (int i = 0; i < currentEffects.Count; i++)
        {
            if (currentEffects[i].ToString() == type.ToString())
            {
                list.Add(currentEffects[i]);
                
            }
        }
        return list;
    }
    
    public bool HasEffectOfType(System.Type type)
    {
        return (GetFirstEffectOfType(type) != null);
    }

    public void PlaceDecoy(Vector3 position)
    {
        // Going through the property creates the decoy if none exists.
        stealthDecoyCharacter.transform.position = position;
    }

    public void DestroyDecoy()
    {
        if (_stealthDecoyCharacter)
        {
            Destroy(_stealthDecoyCharacter.gameObject);
        }
    }
}
