/*
 * Drives background layers that each slide vertically through their own MoveTween. Start turns
 * each pair's speedY and targetY into the tween's speed and end point. The other methods pass
 * play, pause, resume and stop on to every tween, and Reset also snaps each layer back to the
 * position it had at Start.
 */
using UnityEngine;

public class BackgroundMove : MonoBehaviour {
	[System.Serializable]
	public class BackgroundPair
	{
		public MoveTween tween;
		public float speedY;
		public float targetY;
	}
	[SerializeField]
	BackgroundPair[] backgrounds;
	// Use this for initialization
	void Start () {
		if(backgrounds.Length > 0)
		{
			for(int i=0;i<backgrounds.Length;++i)
			{
				MoveTween tween = backgrounds[i].tween;
				tween.target = tween.transform;
				// from and to both start at the layer's current local position, so only y changes:
				// a layer at (0, 5, 0) with targetY -200 moves towards (0, -200, 0).
				tween.from = tween.to = tween.target.localPosition;
				tween.to.y = backgrounds[i].targetY;
				tween.speed = backgrounds[i].speedY;
			}
		}
	}
	
	public void Reset()
	{
		for(int i=0;i<backgrounds.Length;++i)
		{
			MoveTween tween = backgrounds[i].tween;
			tween.Stop();
			tween.transform.localPosition = tween.from;
		}
	}
	
	public void Play()
	{
		for(int i=0;i<backgrounds.Length;++i)
		{
			MoveTween tween = backgrounds[i].tween;
			tween.Play();
		}
	}
	public void Pause()
	{
		for(int i=0;i<backgrounds.Length;++i)
		{
			MoveTween tween = backgrounds[i].tween;
			tween.Pause();
		}
	}
	public void Resume()
	{
		for(int i=0;i<backgrounds.Length;++i)
		{
			MoveTween tween = backgrounds[i].tween;
			if( tween.isPausing)
				tween.Play();
		}
	}
	public void Stop()
	{
		for(int i=0;i<backgrounds.Length;++i)
		{
			MoveTween tween = backgrounds[i].tween;
			tween.Stop();
		}
	}
}
