/*
 * Blends the scene into and out of a bonus look over tweenTime seconds by setting _Progress on the
 * background materials, fading cloud alphas and swapping between precomputed lightmap sets. Start
 * caches the materials and builds lightmapFrameCount lightmap sets, with frame 0 being the scene's
 * own lightmaps. BeginBonus and EndBonus start a forward or backward tween, and OnUpdate advances
 * it. It only animates while its caller keeps calling OnUpdate.
 */
using System;
using UnityEngine;

public class BonusView : MonoBehaviour {

	public Renderer[] bgRenderer;
	private Material[] bgMaterial;
	public CloudsToy cloud;
	
	public float tweenTime = 0.5f;
	public float cloudMainAlpha = 0.5f;
	public float cloudSecondAlpha = 1;

	public int lightmapFrameCount = 11;
	public int lightmapCount = 9;
	private int lightmapSize;
	private LightmapData[][] lightmapData;

	private bool isInBonus;
	private bool isInTween;
	private bool isOnEnd;
	private float passTime;
	private Action OnTweenEnd;

	// Use this for initialization
	void Start () {
		bgMaterial = new Material[bgRenderer.Length];
		for (int i = 0; i < bgMaterial.Length; ++i) {
			bgMaterial [i] = bgRenderer [i].sharedMaterial;
		}

		// Each frame i from 1 to n-1 loads textures numbered (n-i-1)*10: with 11 frames, frame 1
		// uses 90 and frame 10 uses 00. Slot 0 takes L, the other slots below lightmapCount take
		// R, and the remaining slots reuse frame 0 entries.
		lightmapData = new LightmapData[lightmapFrameCount] [];
		lightmapData [0] = LightmapSettings.lightmaps;
		lightmapSize = lightmapData [0].Length;
		for (int i = 1; i < lightmapFrameCount; ++i) {
			lightmapData [i] = new LightmapData[lightmapSize];
			for( int j = 0; j < lightmapSize; ++j ) {
				lightmapData[i][j] = new LightmapData();
				if( j < lightmapCount ) {
					var lightmapName = string.Format("WallLightmaps/LightmapFar-{1}-{0:00}", (lightmapFrameCount - i - 1) * 10, j == 0? "L": "R");
					var lightmap = Resources.Load<Texture2D>( lightmapName );
					// A missing texture is only logged; the slot keeps a null lightmapFar.
					if( lightmap == null ) {
						Debug.LogError(string.Format("Load lightmap LightmapFar-{1}-{0:00} error!", (lightmapFrameCount - i - 1) * 10, j == 0? "L": "R"));
					}
					lightmapData[i][j].lightmapFar = lightmap;
				} else {
					lightmapData[i][j] = lightmapData[0][j];
				}
			}
		}
	}

	public void BeginBonus() {
		if (isInBonus)
			return;

		isInTween = true;
		isOnEnd = false;
		passTime = 0;
		isInBonus = true;
		// Clouds are hidden only when the fade-in finishes. EndBonus reactivates them at once and
		// clears this callback, so a pending hide cannot run.
		OnTweenEnd = delegate {
			cloud.gameObject.SetActive(false);
		};
	}
	
	public void EndBonus() {
		if (!isInBonus)
			return;

		isInTween = true;
		isOnEnd = true;
		passTime = 0;
		isInBonus = false;
		cloud.gameObject.SetActive (true);
		OnTweenEnd = null;
	}

	public void OnGameInit() {
		SetBonus (false);
		cloud.gameObject.SetActive (true);
}

	public void OnUpdate() {
		if (isInTween) {
			passTime += Time.deltaTime;
			float compRate = Mathf.Clamp01(passTime / tweenTime);
			if( isOnEnd ) {
				// During EndBonus the same elapsed time drives progress from 1 back to 0.
				compRate = 1 - compRate;
			}
			UpdateTween(compRate);
			if( passTime >= tweenTime ) {
				if( OnTweenEnd != null ) {
					OnTweenEnd();
				}
				isInTween = false;
			}
		}
	}

	private void UpdateTween(float progress) {
		// bg-mat
		if (bgMaterial != null) {
			for (int i = 0; i < bgMaterial.Length; ++i) {
				bgMaterial[i].SetFloat ("_Progress", progress);
			}
		}
		// cloud
		if (cloud) {
			cloud.MainColor.a = (1 - progress) * cloudMainAlpha;
			cloud.SecondColor.a = (1 - progress) * cloudSecondAlpha;
		}
		// lightmaps
		if (lightmapData != null) {
			// Rounds to the nearest frame: progress 0.5 with 11 frames gives 5.5, which truncates
			// to 5.
			int index = (int)(progress * (lightmapFrameCount - 1) + 0.5f);
			index = Mathf.Clamp(index, 0, lightmapFrameCount - 1);
			LightmapSettings.lightmaps = lightmapData[index];
		}
	}

	/// <summary>
	/// Jumps straight to the fully on or fully off look without a tween; it leaves isInTween as it
	/// is.
	/// </summary>
	public void SetBonus(bool isOn) {
		isInBonus = isOn;
		UpdateTween (isOn ? 1 : 0);
	}
}
