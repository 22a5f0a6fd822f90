/*
 * Shop tab that creates a cell for each shop entry whose buyType matches its own, passing that
 * entry's index in the full shop list.
 */
using UnityEngine;

public class SubShopPanel : ListPanel
{
	public GameConfig.TradeType buyType;

	public override void RefreshUI ()
	{
		base.RefreshUI ();
		//get shop list
		var shoplist = GameShop.Instance.ShopList;

		Debug.Log(buyType);
		for(int i=0; i < shoplist.Count; i++)
		{
			var data = shoplist[i];
			if(data.buyType == buyType)
				CreateCell(i, data);
		}
		uiGrid.sorting = UIGrid.Sorting.Alphabetic;
    	uiGrid.repositionNow=true;
	}

}
