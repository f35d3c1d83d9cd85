// Stand-in for the app store behind Unity IAP: it answers unpaid on the frame clock; only a test's own AllowNextPurchase() lets the next purchase through.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace UnityStandIn
{
	/// <summary>
	/// Only tests may call AllowNextPurchase(): no start, setting, command or script of the game does, so a run pays for nothing.
	/// The store's answers (initialization, each purchase) come on the frame clock, in a frame after they were asked for.
	/// A purchase that the listener left Pending stays unconfirmed, and is offered again at the next initialization, until confirmed.
	/// </summary>
	public static class Store
	{
		static bool s_Allowed;
		static int s_Transactions;

		/// <summary>The purchases that went through and were not yet confirmed.</summary>
		internal static readonly List<Product> Unconfirmed = new List<Product>();

		static Store()
		{
			Engine.Resetting += Reset;
		}

		/// <summary>For tests only: the next purchase that the store answers succeeds, instead of being declined.</summary>
		public static void AllowNextPurchase() { s_Allowed = true; }

		/// <summary>Whether this purchase may go through; uses up the allowance.</summary>
		internal static bool TakeAllowance()
		{
			var allowed = s_Allowed;
			s_Allowed = false;
			return allowed;
		}

		/// <summary>A new transaction's number, counted from each start.</summary>
		internal static int NextTransaction() { return ++s_Transactions; }

		/// <summary>Runs an answer on the frame clock, in a frame after this one.</summary>
		internal static void Later(Action answer) { Engine.Later(answer); }

		static void Reset()
		{
			s_Allowed = false;
			s_Transactions = 0;
			Unconfirmed.Clear();
		}
	}
}
