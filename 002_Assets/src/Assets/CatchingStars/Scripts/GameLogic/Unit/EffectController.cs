/*
 * Turns named effects on and off, each one found as a direct child by its name. Play shows the
 * child and restarts its particle systems. Stop halts the particles and then hides the child.
 */
using UnityEngine;

// Holds named effects: each effect is a child object named as the effect.
public class EffectController : MonoBehaviour {

	/// <summary>
	/// Returns the effect's object to the caller, or null when no direct child has that name.
	/// </summary>
	public GameObject Play( string name ) {
		Transform effect = transform.Find( name );
		if( effect == null )
			return null;
		effect.gameObject.SetActive( true );
		ParticleSystem[] particles = effect.GetComponentsInChildren<ParticleSystem>();
		for( int i = 0; i < particles.Length; ++i ) {
			// Clearing first removes any particles still alive, so a replay starts from empty.
			particles[i].Clear();
			particles[i].Play();
		}
		return effect.gameObject;
	}

	public void Stop( string name ) {
		Transform effect = transform.Find( name );
		if( effect != null )
			Stop( effect );
	}

	/// <summary>
	/// Hides every direct child, whether or not it was played.
	/// </summary>
	public void StopAll() {
		for( int i = 0; i < transform.childCount; ++i ) {
			Stop( transform.GetChild( i ) );
		}
	}

	void Stop( Transform effect ) {
		ParticleSystem[] particles = effect.GetComponentsInChildren<ParticleSystem>();
		for( int i = 0; i < particles.Length; ++i ) {
			particles[i].Stop();
		}
		effect.gameObject.SetActive( false );
	}
}
