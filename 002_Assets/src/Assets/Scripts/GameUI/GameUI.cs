/*
 * Base panel behaviour: InitUI caches the UI controller and hides the panel, ShowPanel activates
 * before OnActive runs, and HidePanel runs OnInactive before deactivating.
 */
using UnityEngine;

public class GameUI : MonoBehaviour{
	
	protected UIController ui;

	public delegate void UICallback();

	protected bool _isActive;
	
	public virtual void InitUI(){
		ui = UIController.Instance;
		HidePanel ();
	}
	public virtual void OnActive(){
		_isActive = true;
	}
	public virtual void OnInactive(){
		_isActive = false;
	}
	public virtual void ShowPanel(){
		NGUITools.SetActive (gameObject, true);
		OnActive ();
	}
	public virtual void HidePanel(){
		OnInactive ();
		NGUITools.SetActive (gameObject, false);
	}
}
