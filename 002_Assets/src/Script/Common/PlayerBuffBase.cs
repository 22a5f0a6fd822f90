/*
 * Base component for player buffs: OnInit caches GamePlayer.Instance and its transform, SetEffect
 * stores an effect controller, and subclasses override the buff hooks. Setting isHide to true
 * first calls SetBuff(false), and OnReset does the same.
 */
using UnityEngine;


public class PlayerBuffBase : MonoBehaviour
{
    protected GamePlayer player;
    protected Transform playerTrans;
	protected EffectController effect;
    protected bool _isHide = false;

	protected bool isBuffOn = false;
	public virtual bool isHide
	{
		get
		{
			return _isHide;
		}
		set
		{
			if (value)
			{
				// auto off 
				SetBuff(false);
			}
			_isHide = value;
		}
	}

	public virtual void OnInit()
	{
		player = GamePlayer.Instance;
		playerTrans = player.transform;
		_isHide = false;
	}

	public void SetEffect(EffectController effect)
	{
		this.effect = effect;
	}

	public virtual void StartBuff()
	{

	}

	public virtual void EndBuff()
	{

	}

	public virtual void SetBuff(bool isBuffOn)
	{
		this.isBuffOn = isBuffOn;
	}

	public virtual void OnReset()
	{
		SetBuff(false);
	}


}
