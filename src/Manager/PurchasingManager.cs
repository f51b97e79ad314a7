using UnityEngine;
using Game.Core;
using Store;

namespace Game.Manager
{
	/// <summary>
	/// The store side of the unlock: asks the app store for the unlock-all price, and buys or
	/// restores it. A paid answer records the unlock (SaveManager.IsUnlock); the scene controller
	/// sees it on its next update and unlocks the place that is open and hides its lock mask.
	/// </summary>
	public class PurchasingManager : Singleton<PurchasingManager>
	{
		/// <summary>The product that unlocks every place and the drawer.</summary>
		public const string UNLOCK_ALL_ID = "com.obrinix.mytown.1";

		/// <summary>The store's price text for the unlock, null until the store reports one.</summary>
		public string unlockAllPrice;

		public PurchasingManager()
		{
			AppStore.FetchPrice(UNLOCK_ALL_ID, OnPriceReported);
		}

		public void InitiatePurchase(string productId)
		{
			AppStore.Purchase(productId, OnPurchaseAnswered);
		}

		public void RestorePurchases()
		{
			AppStore.Restore(OnRestoreAnswered);
		}

		private void OnPriceReported(string price)
		{
			if (string.IsNullOrEmpty(price))
			{
				return;
			}
			unlockAllPrice = price;
			Singleton<SaveManager>.Instance.price1 = price;
		}

		private void OnPurchaseAnswered(string productId, bool paid)
		{
			Debug.Log("purchase " + productId + (paid ? ": paid" : ": not paid"));
			if (paid && productId == UNLOCK_ALL_ID)
			{
				Unlock();
			}
		}

		private void OnRestoreAnswered(bool paid)
		{
			Debug.Log("restore purchases" + (paid ? ": paid" : ": nothing paid"));
			if (paid)
			{
				Unlock();
			}
		}

		private void Unlock()
		{
			Singleton<SaveManager>.Instance.IsUnlock = true;
		}
	}
}
