/*
 * Passes 2D trigger contacts with UnitEnemy objects to the GamePlayer singleton, tagged with this
 * box's BoxType. It also keeps the attached collider's enabled flag matched to this component's
 * own enabled flag.
 */
using UnityEngine;

public class PlayerBox : MonoBehaviour 
{
	public enum BoxType
	{
		RunBody, 
		JumpBody, 
		JumpAttack, 
		Magnet
	}

	public BoxType type = BoxType.RunBody;

	GamePlayer player;
	Collider2D box = null;

	bool isInitialized = false;

	void Start() 
	{
		Init();
	}

	public void Init()
	{
		if(isInitialized){
			return;
		}

		player = GamePlayer.Instance;
		box = collider2D;
		
		// OnDisable only acts once box is cached, so a box that is already disabled at Init would
		// otherwise keep its collider active.
		if(!enabled && box){
			box.enabled = false;
		}

		isInitialized = true;
	}

	void OnTriggerEnter2D(Collider2D c)
	{
		UnitEnemy enemy = c.GetComponent<UnitEnemy>();

		if(enemy == null){
			return;
		}

		if(player){
			player.OnBoxTrigger(enemy, type);
		}
	}

	public void OnBoxEnter2D (Transform obj)
	{
		UnitEnemy enemy = obj.GetComponent<UnitEnemy>();

		if(enemy == null){
			return;
		}

		if(player){
			player.OnBoxTrigger(enemy, type);
		}
	}

	void OnEnable()
	{
		if(box){
			box.enabled = true;
		}
	}

	
	void OnDisable()
	{
		if(box){
			box.enabled = false;
		}
	}
}
