/*
 * Base class for a playable character's visual side. It receives lifecycle and movement events,
 * plays the matching animation and sound, and switches the PlayerBoxManager's hit boxes by phase.
 * Each named skill's start and end hooks route to OnSkillStart and OnSkillEnd, which disable and
 * re-enable the boxes. OnGameInit caches game, player and playerTrans, so it has to run before
 * StartGame or any subclass code that reads them.
 */
using UnityEngine;

public class PlayerRoleBase : MonoBehaviour 
{
	protected GameController game;
	protected GamePlayer player;
	protected Transform playerTrans;

	public Vector3 roleScale = Vector3.one;
	public AnimationManager animationManager;

	public Transform roleBody;
	public Transform roleCenter;
	public Transform petFollow;
	
	public Vector3 runBuffCenter;
	public Vector3 jumpBuffCenter;

	public PlayerBoxManager boxManager;

	public MaterialData[] materialData;
	public MaterialData trailMaterialData;
	
	public AudioClip jumpSound;
	public AudioClip dieSound;
	public Animation startScenario;

	private bool isInitialized = false;
	
	public virtual void OnCreate()
	{
		// Guarded so that repeated calls do not re-initialise the animation manager or re-fetch
		// materials.
		if(!isInitialized){
			isInitialized = true;
			
			animationManager.OnInit(true);
			
			if(materialData != null){
				for(int i = 0; i < materialData.Length; i++){
					// Reading renderer.materials gives each renderer its own material instances,
					// which are cached here so they can be changed per character.
					materialData[i].materials = materialData[i].renderer.materials;
				}
			}
			
			if(trailMaterialData != null && trailMaterialData.renderer != null){
				trailMaterialData.materials = trailMaterialData.renderer.materials;
			}
		}
	}
	
	public virtual void OnDestroy()
	{
		
	}
	
	public virtual void OnGameInit()
	{
		game = GameController.Instance;
		player = GamePlayer.Instance;
		playerTrans = player.transform;
		
		// Stopping before playing restarts the intro animation from its beginning, even if it is
		// already running.
		startScenario.Stop();
		startScenario.Play();
		animationManager.Play("StartIdle", 1f);
	}
	
	public virtual void OnGameStart()
	{
		
	}
	
	public virtual void OnUpdate()
	{
		
	}
	
	public virtual void OnJump()
	{
		if(animationManager){
			animationManager.Play("Jump", 1f);
		}
		
		if(boxManager){
			boxManager.OnJump();
		}
		
		AudioCenter.PlaySound(jumpSound);
	}
	
	public virtual void OnLand()
	{
		ResetTransform();

		if(animationManager){
			animationManager.Play("Run", 1f);
		}
		
		if(boxManager){
			boxManager.OnLand();
		}
	}
	
	public virtual void OnFall()
	{
		if(animationManager){
			animationManager.Play("Fall", 1f);
		}
		
		if(boxManager){
			boxManager.DisableBox();
		}
		
		AudioCenter.PlaySound(dieSound);
	}
	
	/// <summary>
	/// Order matters here. The body is re-parented first, the box manager is re-enabled, and then
	/// OnLand resets the transform and sets the ground box set.
	/// </summary>
	public virtual void OnReset()
	{
		SetBodyRoot();

		if(boxManager){
			boxManager.OnReset();
		}
		
		OnLand();
	}
	
	public virtual void OnSkillStart()
	{
		if(boxManager){
			boxManager.DisableBox();
		}
	}
	
	public virtual void OnSkillEnd()
	{
		if(boxManager){
			boxManager.EnableBox();
		}
	}
	
	public virtual void OnGorillaSkillStart()
	{
		OnSkillStart();
	}
	
	public virtual void OnGorillaSkillEnd()
	{
		OnSkillEnd();
	}
	
	public virtual void OnPhoenixSkillStart()
	{
		OnSkillStart();

		// Scale grows by 25% on each call and is restored only by ResetTransform, for example on
		// the next OnLand.
		roleBody.transform.localScale *= 1.25f;
	}
	
	public virtual void OnPhoenixSkillEnd()
	{
		OnSkillEnd();
	}
	
	public virtual void OnRocketSkillStart()
	{
		OnSkillStart();
	}
	
	public virtual void OnRocketSkillEnd()
	{
		OnSkillEnd();
	}
	
	public virtual void OnDashSkillStart()
	{
		OnSkillStart();
	}
	
	public virtual void OnDashSkillEnd()
	{
		OnSkillEnd();
	}
	
	/// <summary>
	/// Plays the start animation, then tells GameController to start moving, start music and start
	/// the game.
	/// </summary>
	public void StartGame()
	{
		animationManager.Play("StartJump", 1f);

		game.StartMove();
		game.StartBGM();
		game.OnGameStart();
	}

	public virtual void SetBodyRoot(Transform root = null)
	{
		// With no root given, the body goes back under this role's own transform.
		if(root == null){
			root = this.transform;
		}
		
		roleBody.transform.parent = root;
	}

	public virtual void ResetTransform()
	{
		roleBody.transform.localPosition = Vector3.zero;
		roleBody.transform.localEulerAngles = Vector3.zero;
		roleBody.transform.localScale = roleScale;
	}

	public virtual void Play(string animName)
	{
		animationManager.Play(animName, 1f);
	}
	
	public virtual void Stop(string animName)
	{
		animationManager.Stop();
	}
}
