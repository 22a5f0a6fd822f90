/*
 * Hall scene showing the selected role and pet, loaded from Resources under roleRoot and petRoot.
 * Start registers UI event handlers for upgrade and unlock effects, role show music, and the
 * close-up animations of the role selector. Hide(false) re-syncs the models with the selections
 * held by GameMain's role and pet managers. The background music is played, faded and delayed
 * through AudioCenter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HallController : MonoBehaviour {

	public static HallController Instance { get; private set; }

	public HallPlayerBase role;
	public Transform roleRoot;
	public GameObject pet;
	public Transform petRoot;

	public Animation[] closeUpAnim;

	public ParticleSystem upgradeEffect;
	public AudioClip upgradeAudio;

	public ParticleSystem unlockEffect;
	public AudioClip unlockAudio;

	/// <summary>
	/// Indices of the models currently shown, with -1 for none. They are compared only while a
	/// model exists.
	/// </summary>
	private int roleIndex = -1;
	private int petIndex = -1;

	private IEnumerator audioFade;
	private Vector3 roleDefaultRotation;

	void Awake() {
		Instance = this;
	}

	void Start() {
		UIController controller = UIController.Instance;
		controller.RegisterEvent("UpgradeRole", delegate() {
			if(upgradeEffect) {
				upgradeEffect.Play();
			}
			AudioCenter.PlaySound(upgradeAudio);
		});

		controller.RegisterEvent("UnlockRole", delegate() {
			if(unlockEffect) {
				unlockEffect.Play();
			}
			AudioCenter.PlaySound(unlockAudio);
		});

		controller.RegisterEvent("RoleEnterShow", delegate() {
			AudioClip roleBGM = null;
			if(role) {
				roleBGM = role.bgAudio;
				role.OnEnterShow();
			}
			FadeOutBGM();

			// Stops any pending delayed fade-in, so only the latest show's role BGM starts after
			// the 2-second delay.
			if(audioFade != null) {
				StopCoroutine(audioFade);
			}
			audioFade = null;
			audioFade = FadeInBGM(roleBGM, 2f);
			StartCoroutine(audioFade);
		});

		controller.RegisterEvent("RoleExitShow", delegate() {
			if(role) {
				role.OnExitShow();
			}
		});

		controller.RegisterEvent("EnterRoleSelector", delegate() {
			OnEnterRoleSelector();
		});

		controller.RegisterEvent("ExitRoleSelector", delegate() {
			OnExitRoleSelector();
		});
	}

	public void Hide(bool isHide) {
		gameObject.SetActive(!isHide);
		if(isHide == false) {
			// SwitchRole keeps the existing model when the index has not changed, and ResetRole
			// then re-runs OnActived on it.
			SwitchRole(GameMain.role.selectedIndex);
			ResetRole();

			int index = -1;
			if(GameMain.pet.selectedPetData != null) {
				// Pet ids start at 1, so id 1 maps to list index 0. With no selected pet, -1
				// removes the shown pet.
				index = GameMain.pet.selectedPetData.id - 1;
			}
			SwitchPet(index);
		}
	}

	void Update () {
		if(role) {
			role.OnUpdate();
		}
	}

	public void OnEnterRoleSelector(bool tweenTo = true) {
		for(int i=0; i<closeUpAnim.Length; i++) {
			// Each close-up animation drives its own clip. Entering plays forward from 0, or jumps
			// to the end when tweenTo is false.
			AnimationState state = closeUpAnim[i][closeUpAnim[i].clip.name];
			state.speed = 1;
			state.time = tweenTo ? 0f : state.length;
			closeUpAnim[i].Play();
		}
	}

	public void OnExitRoleSelector(bool tweenTo = true) {
		for(int i=0; i<closeUpAnim.Length; i++) {
			AnimationState state = closeUpAnim[i][closeUpAnim[i].clip.name];
			// Exiting plays backward from the end, or jumps to the start when tweenTo is false.
			// Only the tweened exit ends the role show.
			state.speed = -1;
			state.time = tweenTo ? state.length : 0f;
			closeUpAnim[i].Play();
		}
		if(tweenTo && role) {
			role.OnExitShow();
		}
	}

	public void SwitchRole(int index) {
		GameRole gameRole = GameMain.role;
		if(gameRole.roleList.Count <= 0) {
			return;
		}
		// The index is clamped to the list, so 7 with 5 roles shows role 4.
		index = Mathf.Clamp(index, 0, gameRole.roleList.Count-1);

		if(role != null) {
			// The same index keeps the current model. A different one destroys it and loads the
			// new prefab.
			if(index == roleIndex) {
				return;
			}
			
			GameObject.Destroy(role.gameObject);
			role = null;
		}
		roleIndex = index;
		
		string modelPath = gameRole.roleList[index].hallModel;
		LoadRole(modelPath);
	}

	/// <summary>
	/// Error codes 0, 1 and 2 mark a missing prefab, a failed instantiate and a missing
	/// HallPlayerBase. On success the role is reparented under roleRoot with an identity local
	/// transform and then activated.
	/// </summary>
	private void LoadRole(string modelPath) {
		GameObject rolePrefab = Resources.Load<GameObject>(modelPath);
		if(rolePrefab != null) {
			GameObject roleObject = (GameObject)GameObject.Instantiate(rolePrefab);
			if(roleObject) {
				roleObject.SetActive(true);
				role = roleObject.GetComponent<HallPlayerBase>();
				if(role) {
					role.transform.parent = roleRoot;
					role.transform.localPosition = Vector3.zero;
					role.transform.localEulerAngles = Vector3.zero;
					role.transform.localScale = Vector3.one;
					role.OnActived();
				} else {
					Debug.LogError("CreateRoleError(2)");
				}
			} else {
				Debug.LogError("CreateRoleError(1)");
			}
		} else {
			Debug.LogError("CreateRoleError(0)");
		}
	}

	/// <summary>
	/// Does what LoadRole does, but loads the prefab over several frames through
	/// Resources.LoadAsync.
	/// </summary>
	private IEnumerator AsyncLoadRole(string modelPath) {
		ResourceRequest request = Resources.LoadAsync(modelPath);
		yield return request;

		GameObject rolePrefab = request.asset as GameObject;
		if(rolePrefab != null) {
			GameObject roleObject = (GameObject)GameObject.Instantiate(rolePrefab);
			if(roleObject) {
				roleObject.SetActive(true);
				role = roleObject.GetComponent<HallPlayerBase>();
				role.transform.parent = roleRoot;
				role.transform.localPosition = Vector3.zero;
				role.transform.localEulerAngles = Vector3.zero;
				role.transform.localScale = Vector3.one;

				role.OnActived();
			}
		}
	}

	public void ResetRole() {
		if(role) {
			role.OnActived();
		}
	}

	public void SwitchPet(int index) {
		if(pet != null) {
			if(index == petIndex) {
				return;
			}
			GameObject.Destroy(pet.gameObject);
			pet = null;
		}
		petIndex = index;
		// A negative index clears the pet and records -1, so asking for -1 again does nothing.
		if(index < 0) {
			return;
		}

		GamePet gamePet = GameMain.pet;
		if(gamePet.petList.Count <= 0) {
			return;
		}
		index = Mathf.Clamp(index, 0, gamePet.petList.Count-1);

		string modelPath = gamePet.petList[index].hallModel;
		GameObject petPrefab = Resources.Load<GameObject>(modelPath);
		if(petPrefab != null) {
			GameObject petObject = (GameObject)GameObject.Instantiate(petPrefab);
			if(petObject) {
				petObject.SetActive(true);
				pet = petObject;
				pet.transform.parent = petRoot;
				pet.transform.localPosition = Vector3.zero;
				pet.transform.localEulerAngles = Vector3.zero;
				pet.transform.localScale = Vector3.one;
			}
		}
	}

	/// <summary>
	/// An explicit clip wins, otherwise the role's bgAudio is used. Nothing plays when neither
	/// exists.
	/// </summary>
	public void PlayBGM(AudioClip clip = null) {
		if(clip) {
			AudioCenter.PlayBGM(clip);
		} else if(role) {
			AudioCenter.PlayBGM(role.bgAudio);
		}
	}

	public void FadeOutBGM() {
		AudioCenter.TweenBGMVolumeScale(0.6f, 0f);
	}

	public void FadeInBGM() {
		AudioCenter.TweenBGMVolumeScale(0.6f, 1f);
	}

	/// <summary>
	/// Waits delay seconds, then plays the clip, or the role's BGM when the clip is null, and fades
	/// the volume back up after the FadeOutBGM in RoleEnterShow.
	/// </summary>
	public IEnumerator FadeInBGM(AudioClip clip, float delay) {
		yield return new WaitForSeconds(delay);

		PlayBGM(clip);
		FadeInBGM();
	}
}
