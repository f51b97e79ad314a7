using UnityEngine;
using Game.Core;
using Store;

namespace Game.Manager
{
	/// <summary>
	/// The store side of the unlock (the game's one product unlocks every place and the drawer):
	/// asks the app store for its price, and buys or restores it. A paid answer records the unlock
	/// (SaveManager.IsUnlock); the scene controller sees it on its next update and unlocks the
	/// place that is open and hides its lock mask.
	/// </summary>
	public class PurchasingManager : Singleton<PurchasingManager>
	{
		/// <summary>The store's price text for the unlock, null until the store reports one.</summary>
		public string unlockAllPrice;

		public PurchasingManager()
		{
			AppStore.FetchPrice(OnPriceReported);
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
		}

		private void OnPurchaseAnswered(string productId, bool paid)
		{
			Debug.Log("purchase " + productId + (paid ? ": paid" : ": not paid"));
			if (paid)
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
