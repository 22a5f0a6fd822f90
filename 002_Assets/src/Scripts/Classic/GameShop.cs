/*
 * Builds the shop offer list from the shop config and merges in each entry's discount and bonus
 * from the mail on-sale list. Coin and diamond offers go into a list, while the life offer is held
 * on its own. The refresh reruns whenever the on-sale event fires after Init registers it. Static
 * helpers turn a base amount into the amount paid or received. Purchase forwards an offer to the
 * purchase service under a product name derived from its id.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameShop : MonoBehaviour
{
    //　购买的数据结构
    [System.Serializable]
    public class Data
    {
        public int id;                      // Id
        public GameConfig.TradeType buyType;    //　获得资源类型
        public int buyValue;                //　获得资源数量
        public GameConfig.TradeType costType;   //　花费资源类型
        public int costValue;               //　花费资源数量
        public string descKey;              //　描述Key
        public string icon;
        public int extraPresent;            //  赠送百分比
        public int onSaleOff;               //  打折
    }

    public static GameShop Instance { get; private set; }

    /// <summary>
    /// Each Awake overwrites the static Instance, so the most recent component wins.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    private List<GameShop.Data> shopList = new List<GameShop.Data>();
    public List<GameShop.Data> ShopList { get { return shopList; } }

    private GameShop.Data shopLife = new GameShop.Data();
    public GameShop.Data ShopLife { get { return shopLife; } }

    // Use this for initialization
    public void Init ()
    {
        EventManager evtMgr = GameController.Instance.gameEvent;
        evtMgr.RegisterEvent("OnSaleDataRefresh", RefreshShopData);

        RefreshShopData();
    }

    /// <summary>
    /// Config buy types other than Diamond, Coin and Life are skipped.
    /// </summary>
    private void RefreshShopData()
    {
        shopList.Clear();
        List<GameMail.OnSaleData> mails = GameMain.mail.OnSaleList;
        List<GameConfig_Shop.Data> shopDatas = GameData.gameConfig.shop.ShopDatas;
        for (int i = 0; i < shopDatas.Count; i++)
        {
            switch (shopDatas[i].buyType)
            {
                case GameConfig.TradeType.Diamond:
                case GameConfig.TradeType.Coin:
                    {
                        GameShop.Data newData = new GameShop.Data();
                        newData.id = shopDatas[i].id;
                        newData.buyType = shopDatas[i].buyType;
                        newData.buyValue = shopDatas[i].buyValue;
                        newData.costType = shopDatas[i].costType;
                        newData.costValue = shopDatas[i].costValue;
                        newData.descKey = shopDatas[i].descKey;
                        newData.icon = shopDatas[i].icon;
                        if (mails != null)
                        {
                            GameMail.OnSaleData sale = mails.Find(x => x.type == GameMail.OnSaleData.Type.Shop && x.id == newData.id);
                            if (sale != null)
                            {
                                newData.onSaleOff = sale.onSaleOff;
                                newData.extraPresent = sale.extraPresent;
                            }
                        }
                        shopList.Add(newData);
                        break;
                    }
                // Life offers carry no description or icon. If several exist, the last in config
                // order wins, and if none exist, shopLife keeps its previous object.
                case GameConfig.TradeType.Life:
                    {
                        GameShop.Data newData = new GameShop.Data();
                        newData.id = shopDatas[i].id;
                        newData.buyType = shopDatas[i].buyType;
                        newData.buyValue = shopDatas[i].buyValue;
                        newData.costType = shopDatas[i].costType;
                        newData.costValue = shopDatas[i].costValue;
                        if (mails != null)
                        {
                            GameMail.OnSaleData sale = mails.Find(x => x.type == GameMail.OnSaleData.Type.Shop && x.id == newData.id);
                            if (sale != null)
                            {
                                newData.onSaleOff = sale.onSaleOff;
                                newData.extraPresent = sale.extraPresent;
                            }
                        }
                        shopLife = newData;
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Scales a coin reward by the highest owned role level, counting that level as at least 1, and
    /// adds 50% for each full 10 levels. For example, a max level of 23 gives floor(2.3) = 2, so
    /// 100 coins become 200, while level 9 leaves 100.
    /// </summary>
    public static int GetCoinBuy(int coinValue)
    {
        Dictionary<string, int> roles = GameData.playerData.roles;
        int maxLv = 1;
        foreach (var item in roles)
        {
            if (item.Value > maxLv)
            {
                maxLv = item.Value;
            }
        }
        return Mathf.FloorToInt(coinValue * (1 + 0.5f * Mathf.Floor(maxLv / 10f)));
    }

    /// <summary>
    /// Applies a percentage discount and rounds down, so 100 at 30 off becomes 70. A zero or
    /// negative discount returns the value unchanged.
    /// </summary>
    public static int GetRealCost(int value, int onSaleOff)
    {
        if (onSaleOff > 0)
        {
            return Mathf.FloorToInt(value * (1 - onSaleOff / 100f) + float.Epsilon);
        }
        else
        {
            return value;
        }
    }

    /// <summary>
    /// Adds a percentage bonus and rounds down, so 100 with 20 extra gives 120. The bare block
    /// below runs only when the bonus is not positive, and it returns the value unchanged.
    /// </summary>
    public static int GetRealBuy(int value, int extraPresent)
    {
        if (extraPresent > 0)
        {
            return Mathf.FloorToInt(value * (1 + extraPresent / 100f) + float.Epsilon);
        }
        {
            return value;
        }
    }

    public void Purchase(GameShop.Data data, System.Action callback)
    {
        // The product name uses the last decimal digit of the id, so id 23 maps to gem3. Ids that
        // share that digit share a product.
        string product = "gem" + data.id % 10;

        GameMain.purchase.PurchaseItem(product, callback);
    }
}
