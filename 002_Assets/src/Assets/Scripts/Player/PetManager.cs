/*
 * Spawns the selected pet under this object at game init, then on each update drags it after the
 * role's petFollow point with gravity and smoothing, flipping it toward the target.
 */
using UnityEngine;

public class PetManager : MonoBehaviour {

	private Vector3 nowVelocity = Vector3.zero;
	
	public Transform petTransform;
	public Transform followTarget;
	private PetBase pet;
	
	public float followRadius = 15;
	public float followSpeed = 100;
	public Vector3 graviational = new Vector3(0f, -80f, 0f);
	
	public float xMinDelta = 10;
	public float smoothTime = 1f;
	
	public Vector3 defaultPosition = new Vector3(0, 120, 0);
	
	/// <summary>
	/// Any earlier pet is destroyed first; with no selected pet the manager stays idle, because
	/// OnUpdate needs both a pet and a followTarget.
	/// </summary>
	public void OnGameInit(){
		if(pet != null){
			Destroy(pet.gameObject);
			pet = null;
		}
		if(GameMain.pet.selectedPetData == null){
			return;
		}
		
		CreatePet(GameMain.pet.selectedPetData);
		if(!petTransform){
			petTransform = transform;
		}
		
		GamePlayer player = GamePlayer.Instance;
		followTarget = player.playerBody.role.petFollow;
		transform.position = defaultPosition;
		nowVelocity = Vector3.zero;
	}
	
	/// <summary>
	/// 运行中每帧执行一次的更新逻辑
	/// </summary>
	public void OnUpdate() {
		if(followTarget == null || pet == null)return;
		
		Vector3 offset = followTarget.position - petTransform.position;
		// The pet moves only when it is more than xMinDelta away horizontally and farther than
		// followRadius. It is steered to the point followRadius short of the target: a target 30
		// units to the right with radius 15 aims 15 units right, and gravity is added to the
		// velocity before SmoothDamp.
		if (Mathf.Abs(offset.x) > xMinDelta &&  offset.magnitude > followRadius) {
			
			nowVelocity += graviational * Time.deltaTime;
			
			Vector3 target = followTarget.position - offset.normalized * followRadius;
			target = Vector3.SmoothDamp(petTransform.position, target, ref nowVelocity, smoothTime, followSpeed);
			
			petTransform.position = target;
		}
		
		pet.FlipX(offset.x > 0);
	}
	
	private void CreatePet(GamePet.Data petData){
		if(petData == null) return;
		
		string gameModel = petData.gameModel;
		GameObject prefab = Resources.Load<GameObject>(gameModel);
		if(prefab != null){
			GameObject obj = Instantiate(prefab) as GameObject;
			if(obj){
				obj.SetActive(true);
				pet = obj.GetComponent<PetBase>();
				pet.transform.parent = transform;
				pet.transform.localPosition = Vector3.zero;
				pet.transform.localEulerAngles = Vector3.zero;
				pet.transform.localScale = Vector3.one;
				
				pet.OnCreate();
			}
		}
	}
}
