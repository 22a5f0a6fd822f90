/*
 * Owns the visible role model: it swaps in the selected role prefab, forwards lifecycle, jump and
 * land events to it, plays the matching jump and land effects, and hides the shadow while airborne
 * or before the game starts.
 */
using UnityEngine;

[System.Serializable]
public class MaterialData {
    public Renderer renderer;
    public Material[] materials;
}

public class PlayerBodyCtrl : MonoBehaviour {
	
	public PlayerRoleBase role;
	public GameObject shadow;

    public void SwitchRole() {
        if(role != null){
			role.OnDestroy();
            Destroy(role.gameObject);
            role = null;
        }
		// Each call destroys the old role and loads the selected role prefab from Resources by its
		// gameModel path, logging an error if loading or instantiation fails.
		string gameModel = GameMain.role.selectedRoleData.gameModel;
        GameObject prefab = Resources.Load<GameObject>(gameModel);
        if (prefab) {
            GameObject obj = Instantiate(prefab) as GameObject;
            if (obj) {
                role = obj.GetComponent<PlayerRoleBase>();
                role.transform.parent = this.transform;
				// Instantiate keeps world placement, so after reparenting, the prefab's own local
				// position, rotation and scale are copied to place the role relative to this body.
				role.transform.localPosition = prefab.transform.localPosition;
				role.transform.localRotation = prefab.transform.localRotation;
				role.transform.localScale = prefab.transform.localScale;
				role.OnCreate();
				role.SetBodyRoot(null);
				role.ResetTransform();
            }
            else {
                Debug.LogError("Instantiate Role Error!");
            }
        }
        else {
            Debug.LogError("Load Role Error!");
        }
    }
	
	public void OnGameInit(){
		OnReset();
		
		SwitchRole();
		if(role){
			role.OnGameInit();
		}
		HideShadow(true);
	}
	
	public void OnGameStart(){
		if(role){
			role.OnGameStart();
		}
		HideShadow(false);
	}
	
	/// <summary>
	/// 运行中每帧执行一次的更新逻辑
	/// </summary>
	public void OnUpdate() {
		if(role){
			role.OnUpdate();
		}
	}
	
	private void OnJump(){
		if(role){
			role.OnJump();
		}
		HideShadow(true);
	}
	
	public void OnJumpLeft(){
		// Each jump plays its own jump effect plus the land effect of the opposite side.
		GameEffect.Instance.Play ("LeftJump");
		GameEffect.Instance.Play ("RightLand");
		OnJump();
	}
	
	public void OnJumpRight(){
		GameEffect.Instance.Play ("RightJump");
		GameEffect.Instance.Play ("LeftLand");
		OnJump();
	}
	
	private void OnLand(){
		if(role){
			role.OnLand();
		}
		HideShadow(false);
	}
	
	public void OnLandLeft(){
        OnLand();
        GameEffect.Instance.Play ("LeftLand");
    }
	
	public void OnLandRight(){
		OnLand();
		GameEffect.Instance.Play ("RightLand");
	}
	
	public void OnFallDown(){
		if (shadow) {
            shadow.SetActive(false);
        }
		if(role){
			role.OnFall();
		}
	}
	
	/// <summary>
	/// Resets the player.
	/// </summary>
	public void OnReset(){
		if(role){
			role.OnReset();
		}
		HideShadow(false);
	}
	
	public void HideShadow(bool isHide){
		if (shadow) {
			shadow.SetActive(!isHide);
		}
	}
	
	public void Play(string animName, float speed=1f)
    {
	}
	
	public void Stop()
    {
    }
}
