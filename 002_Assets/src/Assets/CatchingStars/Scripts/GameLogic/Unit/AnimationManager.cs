using UnityEngine;

// Plays the clips of the legacy Animation on this object (or, with OnInit(true), on a child) by name;
// the float argument is the clip's play speed.
public class AnimationManager : MonoBehaviour {

	private Animation anim;

	public void OnInit( bool inChildren = true ) {
		anim = inChildren ? GetComponentInChildren<Animation>() : GetComponent<Animation>();
	}

	// the clip's state with its speed set, or null when there is no such clip
	AnimationState State( string name, float speed ) {
		AnimationState state = anim != null ? anim[name] : null;
		if( state != null )
			state.speed = speed;
		return state;
	}

	public void Play( string name, float speed = 1f ) {
		if( State( name, speed ) != null )
			anim.Play( name );
	}

	public void CrossFade( string name, float speed ) {
		if( State( name, speed ) != null )
			anim.CrossFade( name );
	}

	public void CrossFadeQueued( string name, float speed ) {
		if( State( name, speed ) != null )
			anim.CrossFadeQueued( name );
	}

	public void PlayQueued( string name, float speed ) {
		if( State( name, speed ) != null )
			anim.PlayQueued( name );
	}

	public void Stop() {
		if( anim != null )
			anim.Stop();
	}

	public bool IsPlaying() {
		return anim != null && anim.isPlaying;
	}

	public float GetTimeLength( string name ) {
		AnimationState state = anim != null ? anim[name] : null;
		return state != null ? state.length : 0f;
	}
}
