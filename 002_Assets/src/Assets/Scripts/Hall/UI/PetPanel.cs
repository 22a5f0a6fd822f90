/*
 * Shows the pet shop list. PetPanel builds one PetCell per entry of GameMain.pet.petList, gives
 * each cell the shared view panel and draggable camera, and then has the grid reorder the cells by
 * name. Each PetCell renders its GamePet.Data: a spawned 3D model, localized name, addition rows,
 * unlock price with sale badge, selection highlight and stars. It also handles buy and select
 * clicks. Buying pays through PlayerData, unlocks the pet and then selects it. Buying and
 * selecting both refresh the whole panel through panel.RefreshUI, so every cell's highlight
 * updates, and selecting also switches the hall pet and refreshes HallUI.
 */
using System.Collections.Generic;
using UnityEngine;

public class PetCell : ListCell
{
	public UILocalize nameLabel;
	public UISprite petIconBG;
	public UISprite petSelected;
	public UIButton petButton;
	public UIPanel viewPanel;
	public UILabel[] additionDesc;
	public UILabel[] additionLabel;
	public UIWidget buyPart;
	public UISprite buyCostIcon;
	public UILabel buyCostValue;
	public UISprite[] starList;
	public float starSpace = 24;
	public UIDragCamera dragCamera;
	public Transform modelRoot;
	public AudioClip selectedSound;
    public OnSaleBlock onSaleBlock;

	/// <summary>
	/// The spawned model instance. It is created on the first refresh that has data and then kept,
	/// so later data assignments do not replace it.
	/// </summary>
	private GameObject model;

	private GamePet.Data _data;

	public override object data
	{
		set
		{
			// A value that is not GamePet.Data becomes null, and RefreshUI then does nothing.
			_data = value as GamePet.Data;
		}
	}

	public override void OnActive()
	{
		RefreshUI();
	}

	public override void RefreshUI()
	{
		base.RefreshUI();

		if (_data == null) return;

		// Only the first refresh loads the prefab from Resources at the data's uiModel path. The
		// instance is reparented under modelRoot with zero position and rotation and unit scale,
		// so it sits exactly at the root.
		if (model == null)
		{
			GameObject original = Resources.Load<GameObject>(_data.uiModel);
			model = Instantiate(original) as GameObject;

			if (model)
			{
				Transform modelTransform = model.transform;
				modelTransform.parent = modelRoot;

				modelTransform.localPosition = Vector3.zero;
				modelTransform.localEulerAngles = Vector3.zero;
				modelTransform.localScale = Vector3.one;
			}
		}

		nameLabel.key = _data.nameKey;
		nameLabel.Localize();

		GameConfig_Addition additionConfig = GameData.gameConfig.addition;
		// Rows are filled in pairs, up to the shorter of the two label arrays, and rows beyond the
		// pet's addition count are hidden. Example: with three label pairs and two additions, rows
		// 0 and 1 are shown and row 2 is hidden.
		for (int i = 0; i < additionDesc.Length; ++i)
		{
			if (additionLabel.Length <= i)
			{
				break;
			}

			if (_data.addition.Count <= i)
			{
				additionDesc[i].enabled = false;
				additionLabel[i].enabled = false;
			}
			else
			{
				additionDesc[i].enabled = true;
				additionLabel[i].enabled = true;

				additionDesc[i].text = additionConfig.GetDescription(_data.addition[i].Key);
                additionLabel[i].text = additionConfig.GetAdditionLabel(_data.addition[i].Key, _data.addition[i].Value);
			}
		}

        // The sale badge is hidden first and shown again only for a locked pet with a positive
        // discount, so a repeat refresh never leaves an old badge visible.
        NGUITools.SetActive(onSaleBlock.gameObject, false);
		if (_data.isLocked)
		{
			buyPart.gameObject.SetActive(true);
			buyCostIcon.spriteName = GameConfig.GetCostIcon(_data.unLockCostType);
            // The displayed price comes from GameShop.GetRealCost with the discount, which is the
            // same amount BuyPet charges. It is formatted with group separators.
            buyCostValue.text = GameShop.GetRealCost(_data.unLockCostValue, _data.onSaleOff).ToString("n0");
            if (_data.onSaleOff > 0)
            {
                NGUITools.SetActive(onSaleBlock.gameObject, true);
                onSaleBlock.ShowOnSaleSmall(_data.onSaleOff);
            }
		}
		else
		{
			buyPart.gameObject.SetActive(false);
		}

		// The selected pet gets the "on" background and a disabled button, so it cannot be
		// selected again.
		if (_data.isSelected)
		{
			petSelected.enabled = true;
			petButton.isEnabled = false;
			petIconBG.spriteName = "item_bg_on";
		}
		else
		{
			petSelected.enabled = false;
			petButton.isEnabled = true;
			petIconBG.spriteName = "item_bg";
		}

		SetStar(_data.star);
	}

	/// <summary>
	/// Stretches the cell horizontally to the given panel, inset by padding on both sides, and does
	/// this only once. After the anchors are applied their targets are cleared, so the widget keeps
	/// the computed width without tracking the panel. isInitialized makes later calls do nothing.
	/// </summary>
	public void SetViewPanel(UIPanel viewPanel)
	{
		if (rect == null)
		{
			rect = GetComponent<UIWidget>();
		}

		if (isResetAnchors && rect && viewPanel && !isInitialized)
		{
			rect.leftAnchor.Set(viewPanel.transform, 0f, padding);
			rect.rightAnchor.Set(viewPanel.transform, 1f, -padding);
			rect.ResetAndUpdateAnchors();
			
			rect.leftAnchor.target = null;
			rect.rightAnchor.target = null;

			isInitialized = true;
		}
	}

	public void SetDraggableCamera(UIDraggableCamera draggableCamera)
	{
		dragCamera.draggableCamera = draggableCamera;
	}

	/// <summary>
	/// Enables star sprites from index 0 up to the given count and disables the rest, and zero or
	/// less hides them all. Example: star 2 with five sprites shows indices 0 and 1.
	/// </summary>
	private void SetStar(int star)
	{
		if (star <= 0)
		{
			for (int i = 0; i < starList.Length; ++i)
			{
				starList[i].enabled = false;
			}

			return;
		}

		for (int i = 0; i < starList.Length; ++i)
		{
			if (i < star)
			{
				starList[i].enabled = true;
			}
			else
			{
				starList[i].enabled = false;
			}
		}
	}

	/// <summary>
	/// Unlocks a locked pet by paying the discounted price. Pay returns a negative remainder when
	/// funds fall short, and its negation is the shortfall passed to ShopPanel.CanNotAfford, with
	/// BuyPet itself as the callback.
	/// </summary>
	public void BuyPet()
	{
		if (_data == null) return;
		Debug.Log("pet locked " + _data.isLocked);
		if (_data.isLocked == false) return;

		PlayerData playerData = GameData.playerData;
        int coinCost = GameShop.GetRealCost(_data.unLockCostValue, _data.onSaleOff);
		int remainCost = playerData.Pay(_data.unLockCostType, coinCost);
		if (remainCost < 0)
		{
			ShopPanel.CanNotAfford(_data.unLockCostType, -remainCost, BuyPet);
		}
		else
		{
			GameMain.pet.UnlockPet(_data.id);
			GameMain.analytics.BuyItem("pet_" + _data.id, 1, coinCost);
			// After unlocking, the whole list refreshes, the buy sound plays, currency displays
			// are told to update, and the new pet is selected right away.
			panel.RefreshUI();

			UIController ui = UIController.Instance;
			AudioCenter.PlaySound(ui.buyAudio);
			ui.ToggleEvent("RefreshPlayerProperty");

			SelectPet();
		}
	}

	public void SelectPet()
	{
		if (_data == null) return;
		if (_data.isLocked) return;

		GameMain.pet.SelectedPet(_data.id);
		panel.RefreshUI();

		// The hall takes a zero-based index, so the pet id minus one is passed.
		HallController.Instance.SwitchPet(_data.id - 1);
		AudioCenter.PlaySound(selectedSound);

		UIController ui = UIController.Instance;

		HallUI hallUI = ui.GetUIScript<HallUI>();
		hallUI.RefreshUI();
	}
}

/// <summary>
/// An extra cell placed after the pet list. It is anchored and hooked to the drag camera the same
/// way as PetCell, but it carries no data.
/// </summary>
public class PetNextCell : ListCell
{
	public UIPanel viewPanel;
	public UIDragCamera dragCamera;


	public void SetViewPanel(UIPanel viewPanel)
	{
		if (rect == null)
		{
			rect = GetComponent<UIWidget>();
		}
		
		if (isResetAnchors && rect && viewPanel && !isInitialized)
		{
			rect.leftAnchor.Set(viewPanel.transform, 0f, padding);
			rect.rightAnchor.Set(viewPanel.transform, 1f, -padding);
			rect.ResetAndUpdateAnchors();
			
			rect.leftAnchor.target = null;
			rect.rightAnchor.target = null;

			isInitialized = true;
		}
	}
	
	public void SetDraggableCamera(UIDraggableCamera draggableCamera)
	{
		dragCamera.draggableCamera = draggableCamera;
	}
}

public class PetPanel : ListPanel
{
	public string key = "Pet";
	public UIPanel viewPanel;
	public Transform petViewRoot;
	public UIDraggableCamera draggableCamera;
    public SpringPosition draggableCameraTween;
	public PetNextCell petNextCell;

	public override void OnActive()
	{
		base.OnActive();

		// Opening shows the 3D pet view root and clamps the camera inside its bounds.
		petViewRoot.gameObject.SetActive(true);
		
		draggableCamera.ConstrainToBounds(true);
	}

    /// <summary>
    /// When the opening tween ends, both the drag camera and its spring target are moved to x = 0.
    /// The list then starts at its beginning, and the spring does not pull it back to an old
    /// offset.
    /// </summary>
    public override void OnInTweenEnd()
    {
        base.OnInTweenEnd();

        Vector3 pos = draggableCamera.transform.localPosition;
        pos.x = 0f;
        draggableCamera.transform.localPosition = pos;

        pos = draggableCameraTween.target;
        pos.x = 0f;
        draggableCameraTween.target = pos;
    }

	public override void OnInactive()
	{
		draggableCamera.ConstrainToBounds(true);
		petViewRoot.gameObject.SetActive(false);

		base.OnInactive();
	}

	/// <summary>
	/// Cells are created by index from petList, and only cells carrying PetCell receive the panel
	/// and camera. The grid then sorts its children by name and repositions them on its next
	/// update.
	/// </summary>
	public override void RefreshUI()
	{
		List<GamePet.Data> pets = GameMain.pet.petList;
		for (int i = 0; i < pets.Count; ++i)
		{
			GamePet.Data cellData = pets[i];

			GameObject cellGO = CreateCell(i, cellData);

			PetCell cell = cellGO.GetComponent<PetCell>();
			if (cell)
			{
				cell.SetViewPanel(viewPanel);
				cell.SetDraggableCamera(draggableCamera);
			}
		}

		petNextCell.SetViewPanel(viewPanel);
		petNextCell.SetDraggableCamera(draggableCamera);

		//repostion
		uiGrid.sorting = UIGrid.Sorting.Alphabetic;
		uiGrid.repositionNow = true;
	}
}
