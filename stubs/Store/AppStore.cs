// Stand-in for the app store: the price query, the purchase and the restore the game asks of it, answered on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Store
{
	/// <summary>
	/// The app store as the game sees it. It reports no price, and answers every purchase and
	/// restore as not paid, each on the next frame through the caller's callback. Only a test
	/// that sets PayNextRequests makes it answer paid.
	/// </summary>
	public static class AppStore
	{
		/// <summary>
		/// While true, the purchases and restores asked for answer paid. Set by tests only.
		/// </summary>
		public static bool PayNextRequests;

		/// <summary>Answers waiting for the next frame.</summary>
		private static readonly List<Action> answers = new List<Action>();

		static AppStore()
		{
			Engine.BeforeUpdate += Answer;
		}

		/// <summary>
		/// Asks the price of the game's product; onPrice gets the store's price text, null when it
		/// has none.
		/// </summary>
		public static void FetchPrice(Action<string> onPrice)
		{
			answers.Add(() => onPrice(null));
		}

		/// <summary>
		/// Buys a product; onAnswer gets the product id and whether it was paid.
		/// </summary>
		public static void Purchase(string productId, Action<string, bool> onAnswer)
		{
			bool paid = PayNextRequests;
			Debug.Log("store: purchase " + productId);
			answers.Add(() => onAnswer(productId, paid));
		}

		/// <summary>
		/// Restores the earlier purchases; onAnswer gets whether any was paid.
		/// </summary>
		public static void Restore(Action<bool> onAnswer)
		{
			bool paid = PayNextRequests;
			Debug.Log("store: restore purchases");
			answers.Add(() => onAnswer(paid));
		}

		/// <summary>
		/// Gives the answers that were asked for before this frame.
		/// </summary>
		private static void Answer()
		{
			Action[] due = answers.ToArray();
			answers.Clear();
			for (int i = 0; i < due.Length; i++)
			{
				due[i]();
			}
		}
	}
}
