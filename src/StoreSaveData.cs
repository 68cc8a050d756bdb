/*
 * Asset storing, for each shop, a list of item IDs with counts. CreateNewArray puts one entry per
 * ShopID before Max at the index equal to its enum value, so SavePurchase can index shopLists
 * directly by the shop enum.
 */
using NaughtyAttributes;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Game Data/StoreSaveData")]
public class StoreSaveData : ScriptableObject
{
	public SaveShopData[] shopLists = SaveShopData.CreateNewArray();

	[System.Serializable]
	public class SaleData
	{
		public string itemID;
		public int count;

		public SaleData(string ID)
		{
			itemID = ID;
			count = 1;
		}
	}

	public enum ShopID
	{
		PrawnShop, TopodaShop, StowawayShop, ShellfishDesires, LostStowaways, Max,
	}

	[System.Serializable]
	public class SaveShopData
	{
		/// <summary>
		/// Keeps data saved under the older names storeIDID and storeID loading into shopId.
		/// </summary>
		[FormerlySerializedAs("storeIDID")]
		[FormerlySerializedAs("storeID")][Label("TEST")]
		public ShopID shopId;
		public List<SaleData> sales;

		public SaveShopData(ShopID s)
		{
			shopId = s;
			sales = new List<SaleData>();
		}

		public static SaveShopData[] CreateNewArray()
		{
			SaveShopData[] array = new SaveShopData[5];

			Array T = Enum.GetValues(typeof(ShopID));
			for (int i = 0; i < (int)ShopID.Max; i++)
			{
				array[i] = new SaveShopData((ShopID)i);
			}

			return array;
		}

		/// <summary>
		/// Returns the position of the first sale with a matching itemID, or -1 if no sale matches.
		/// </summary>
		public int GetIndex(string index)
		{
			int num = -1;
			for (int i = 0, len = sales.Count; i < len; i++)
			{
				if (sales[i].itemID == index)
				{
					num = i;
					break;
				}
			}
			return num;
		}
	}

	[Button]
	public void Init()
	{
	}

	[Button]
	public void ResetShopList()
	{
		shopLists = SaveShopData.CreateNewArray();
	}

	public void SavePurchase(ShopID s, string item, int amount)
	{
		// When the shop has no record for this item, a new SaleData is added. Otherwise amount is
		// added to the existing record's count.
		SaleData saleData = shopLists[(int)s].sales.Find(x => x.itemID == item);
		if (saleData == null)
			shopLists[(int)s].sales.Add(new SaleData(item));
		else
			saleData.count += amount;
	}
}
