/*
 * Keeps the player's role roster in step with the role config. It seeds a starting set of owned
 * roles, turns each configured role plus its stored level into a display record, and saves changes
 * through the player data. Selecting, unlocking and upgrading each change the stored level map or
 * selected id, save, then rebuild the whole list through RefreshRoleData. That rebuild also reruns
 * when the on-sale event fires, and it ends by raising the role-and-pet status event. Init must
 * run first, because it fills the config and player fields the other methods read.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameRole : MonoBehaviour
{
    [System.Serializable]
    public class Data
    {
        public int id;
        public string icon;
        public string gameModel;
        public string hallModel;
        public string nameKey;
        public int maxLevel;
        public bool isSelected;
        public bool isLocked;
        public GameConfig.TradeType unLockCostType;
        public int unLockCostValue;
        public int lv;
        public GameConfig.TradeType upgradeCostType;
        public int upgradeCostValue;
        public GameConfig_Role.LvData lvData;
        public GameConfig_Role.LvData nextLvData;
        public float coinAddition;
        public float scoreAddition;
        public int onSaleOff;
    }

    private List<GameRole.Data> _roleList = new List<GameRole.Data>();
    /// <summary>
    /// Only written when a refresh finds the selected role, so it stays -1 until then.
    /// </summary>
    private int _selectedIndex = -1;

    public List<GameRole.Data> roleList { get { return _roleList; } }
    public int selectedIndex { get { return _selectedIndex; } }
    private GameRole.Data _selectedRoleData;
    public GameRole.Data selectedRoleData { get { return _selectedRoleData; } }

    private GameConfig_Role role;
    private PlayerData me;

    public void Init()
    {
        role = GameData.gameConfig.role;
        me = GameData.playerData;
        // Registered before the first refresh so that later sale changes rebuild the list with new
        // discounts.
        GameController.Instance.gameEvent.RegisterEvent("OnSaleDataRefresh", RefreshRoleData);

        RefreshRoleData();
    }

    public void RefreshRoleData()
    {
        // A missing or empty level map means a fresh profile. Every config role below RoleIDMax
        // that needs no purchase is owned at level 1, and the first one becomes the selected role.
        if (me.roles == null || me.roles.Count <= 0)
        {
            me.roles = new Dictionary<string, int>();
            me.selectedRole = 0;
            for (int i = 0; i < role.roleDatas.Count; i++)
            {
                int roleId = role.roleDatas[i].id;
                if (roleId >= (int)GameConfig_Role.RoleType.RoleIDMax)
                    continue;
                if (role.roleDatas[i].isNeedBuy)
                    continue;
                me.roles.Add(roleId.ToString(), 1);
                if (me.selectedRole == 0)
                {
                    me.selectedRole = roleId;
                }
            }
            me.SaveToLocal();
        }

        // Rebuilt in config order each time, so list positions follow the config and
        // _selectedIndex indexes this list.
        _roleList.Clear();
        for (int i = 0; i < role.roleDatas.Count; i++)
        {
            GameConfig_Role.Data roleConfig = role.roleDatas[i];
            // ComingSoon entries are locked placeholders that carry only an id and a hall model.
            if (roleConfig.id == (int)GameConfig_Role.RoleType.ComingSoon)
            {
                GameRole.Data data = new GameRole.Data();
                data.id = roleConfig.id;
                data.isLocked = true;
                data.hallModel = roleConfig.hallModel;
                _roleList.Add(data);
            }
            else
            {
                int lv = 0;
                // TryGetValue leaves lv at 0 for roles not in the map, and BuildRoleData treats
                // that as locked.
                me.roles.TryGetValue(roleConfig.id.ToString(), out lv);
                bool isSelected = me.selectedRole == roleConfig.id;
                Data data = BuildRoleData(roleConfig, lv, isSelected);
                _roleList.Add(data);
                if (isSelected)
                {
                    _selectedIndex = _roleList.Count - 1;
                    _selectedRoleData = data;
                }
            }
        }
        EventManager gameEvent = GameController.Instance.gameEvent;
		gameEvent.ToggleEvent("RoleAndPetStatusChanged");
    }

    private GameRole.Data BuildRoleData(GameConfig_Role.Data config, int lv, bool isSelected)
    {
        GameRole.Data data = new GameRole.Data();
        data.id = config.id;
        data.nameKey = config.nameKey;
        data.icon = config.icon;
        data.gameModel = config.gameModel;
        data.hallModel = config.hallModel;
        data.maxLevel = config.maxLevel;

        // Locked roles show the unlock price, any role discount from the mail sale list, and
        // level-1 stats as a preview.
        if (lv <= 0)
        {
            data.isLocked = true;
            data.unLockCostType = config.costType;
            data.unLockCostValue = config.costValue;

            List<GameMail.OnSaleData> list = GameMain.mail.OnSaleList;
            if (list != null)
            {
                GameMail.OnSaleData sale = list.Find((GameMail.OnSaleData x) => {
                                                         return x.type == GameMail.OnSaleData.Type.Role && x.id == data.id;
                                                     });
                if (sale != null)
                {
                    data.onSaleOff = sale.onSaleOff;
                }
            }

            data.lvData = GameConfig_Role.GetLevelData(config, 1);
            data.nextLvData = null;
            data.coinAddition = config.coinAdditionBase;
            data.scoreAddition = config.scoreAdditionBase;
        }
        else
        {
            data.isLocked = false;
            data.lv = lv;
            data.isSelected = isSelected;
            data.lvData = GameConfig_Role.GetLevelData(config, lv);
            // At max level nextLvData stays null.
            if (lv < data.maxLevel)
            {
                data.nextLvData = GameConfig_Role.GetLevelData(config, lv + 1);
            }
            data.upgradeCostType = GameConfig.TradeType.Coin;
            // Upgrade cost and bonuses grow linearly with level. For example, a base cost of 150.5
            // at level 3 gives floor(451.5) = 451 coins, and a coin base of 0.02 gives 0.06.
            data.upgradeCostValue = Mathf.FloorToInt(config.upgradeCostBase * lv);
            data.coinAddition = config.coinAdditionBase * lv;
            data.scoreAddition = config.scoreAdditionBase * lv;
        }

        return data;
    }

    public void SelectedRole(int id)
    {
        // Ids at or above RoleIDMax are ignored. The lookup searches the list built by the last
        // refresh.
        if (id >= (int)GameConfig_Role.RoleType.RoleIDMax)
            return;
        
        GameRole.Data role = _roleList.Find((GameRole.Data data) =>  {
            return data.id == id;
        });

        if (role == null)
        {
            Debug.LogError(string.Format("Role {0} not found!", id));
        }
        else
        {
            me.selectedRole = role.id;
            me.SaveToLocal();
        }

        RefreshRoleData();
    }

    public void UnlockRole(int id)
    {
        if (id >= (int)GameConfig_Role.RoleType.RoleIDMax)
            return;
        
        GameConfig_Role.Data roleConfig = role.roleDatas.Find((GameConfig_Role.Data data) => {
            return data.id == id;
        });

        if (roleConfig == null)
        {
            return;
        }

        // Dictionary.Add throws if the role already has an entry, so this only works for roles not
        // yet owned. No cost is taken here.
        me.roles.Add(id.ToString(), 1);

        me.SaveToLocal();

        RefreshRoleData();
    }

    public void UpgradeRole(GameRole.Data role)
    {
        if (role.id >= (int)GameConfig_Role.RoleType.RoleIDMax)
            return;
        
        // These checks read the passed record, so it should come from the current roleList. An
        // unlocked record implies the key exists for the increment below.
        if (role.isLocked)
        {
            return;
        }

        if (role.lv >= role.maxLevel)
        {
            return;
        }

        string key = role.id.ToString();
        me.roles[key] ++;

        me.SaveToLocal();

        RefreshRoleData();
    }

    public string GetSelectedRoleIcon()
    {
        if (selectedRoleData == null)
            return string.Empty;
        return selectedRoleData.icon;
    }
}
