/*
 * Plays effects in two ways: pooled prefabs that are spawned and scheduled to despawn at once, and
 * named effects through an EffectController, taken from this object if none is assigned. OnReset,
 * called at game init, stops both kinds.
 */
using UnityEngine;

public class GameEffect : MonoBehaviour
{
    PathologicalGames.SpawnPool pool;
	public EffectController effects;

    string poolName = "Misc";

    // Singleton
    public static GameEffect Instance
    {
        get;
        private set;
    }

    // Use this for initialization
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
		if (!effects)
        {
			effects = GetComponent<EffectController>();
        }

        pool = PathologicalGames.PoolManager.Pools[poolName];
    }

	// use effect from pool
    public Transform PlayPoolEffect(string effect, float time)
    {
        Transform fx = pool.Spawn(effect);
        // Despawn is queued right after spawning, so the caller gets a transform that returns to
        // the pool after time seconds.
        pool.Despawn(fx, time);
        
        return fx;
    }

	// use effect center
	public GameObject Play(string effect)
	{
		if (effects)
		{
			return effects.Play(effect);
		}
		return null;
	}

	// stop effect
	public void Stop(string effect)
	{
		if (effects)
		{
			effects.Stop(effect);
		}
	}

    public void OnReset()
    {
        if (effects)
        {
            effects.StopAll();
        }
        pool.DespawnAll();
    }
}
