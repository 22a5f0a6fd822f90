/*
 * Keeps a display list of pets built from the pet config, the player's owned pets and selection,
 * and the on-sale discounts from GameMain.mail. RefreshPetData rebuilds the whole list and raises
 * "RoleAndPetStatusChanged". It runs on Init, on each "OnSaleDataRefresh" event, and after every
 * selection or unlock. Those changes are saved to PlayerData first, so the rebuild reflects them.
 */
using UnityEngine;
using System.Collections.Generic;

public class GamePet : MonoBehaviour {

	private GamePet.Data _selectedPetData;
	private GameConfig_Pet pet;
	private PlayerData me;

	private List<GamePet.Data> _petList = new List<GamePet.Data>();

	#region [ GET / SET ]
	public List<GamePet.Data> petList { get { return _petList; } }
	public GamePet.Data selectedPetData { get { return _selectedPetData; } }

	#endregion [ GET / SET ]

	public void Init() {
		pet = GameData.gameConfig.pet;
		me = GameData.playerData;
		GameController.Instance.gameEvent.RegisterEvent("OnSaleDataRefresh", RefreshPetData);

		RefreshPetData();
	}

	public void RefreshPetData() {
		_petList.Clear();
		_selectedPetData = null;
		for(int i=0; i<pet.petDatas.Count; i++) {
			GameConfig_Pet.Data d = pet.petDatas[i];
			bool isLocked = !me.pets.Contains(d.id);
			bool isSelected = me.selectedPet == d.id;
			// A selected pet that is no longer owned is deselected, and -1 is saved as the
			// selection.
			if(isLocked && isSelected) {
				isSelected = false;
				me.selectedPet = -1;
				me.SaveToLocal();
			}
			GamePet.Data data = BuildPetData(d, isLocked, isSelected);
			_petList.Add(data);
			if(isSelected) _selectedPetData = data;
		}

		EventManager e = GameController.Instance.gameEvent;
		e.ToggleEvent("RoleAndPetStatusChanged");
	}

	private GamePet.Data BuildPetData(GameConfig_Pet.Data config, bool isLocked, bool isSelected) {
		GamePet.Data petData = new GamePet.Data();
		petData.id = config.id;
		petData.nameKey = config.nameKey;
		petData.icon = config.icon;
		petData.uiModel = config.uiModel;
		petData.hallModel = config.hallModel;
		petData.gameModel = config.gameModel;
		petData.star = config.star;
		petData.isLocked = isLocked;
		petData.isSelected = isSelected;
		petData.unLockCostType = config.costType;
		petData.unLockCostValue = config.costValue;
		petData.addition = config.addition;

		// The first Pet entry with a matching id sets the discount; without a match onSaleOff
		// stays 0.
		List<GameMail.OnSaleData> onSaleList = GameMain.mail.OnSaleList;
		if(onSaleList != null) {
			GameMail.OnSaleData onSaleData = onSaleList.Find(
			(GameMail.OnSaleData x) => {
					return x.type == GameMail.OnSaleData.Type.Pet && x.id == petData.id;
				}
			);
			if(onSaleData != null) {
				petData.onSaleOff = onSaleData.onSaleOff;
			}
		}

		return petData;
	}

	/// <summary>
	/// For an unknown id the error is logged and the saved selection is unchanged, so the rebuild
	/// below restores the previously selected pet.
	/// </summary>
	public void SelectedPet(int id) {
		_selectedPetData = _petList.Find((Data data) => { return data.id == id; });
		if(_selectedPetData == null) {
			Debug.LogError(string.Format("Role {0} not found!", id));
		} else {
			me.selectedPet = _selectedPetData.id;
			me.SaveToLocal();
		}
		RefreshPetData();
	}

	public void UnlockPet(int id) {
		GameConfig_Pet.Data config = pet.petDatas.Find((GameConfig_Pet.Data data) => {
			return data.id == id;
		});
		// An id missing from the config is ignored and nothing is saved.
		if(config == null) return;
		me.pets.Add(id);
		me.SaveToLocal();
		RefreshPetData();
	}

	public string GetSelectedPetIcon() {
		// Falls back to a fixed icon name when no pet is selected.
		if(selectedPetData == null) return "pet_icon_null";
		return selectedPetData.icon;
	}

	#region [ Struct Define ]
	[System.Serializable]
	public class Data {
		public int id;
		public string nameKey;
		public string icon;
		public string uiModel;
		public string hallModel;
		public string gameModel;
		public int star;
		public bool isSelected;
		public bool isLocked;

		public GameConfig.TradeType unLockCostType;
		public int unLockCostValue;
		public List<KeyValuePair<int, float>> addition;

		public int onSaleOff;
	}
	#endregion [ Struct Define ]
}
