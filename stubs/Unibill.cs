/*
 * Stand-in for the Unibill billing plug-in and the app store behind it. Initialise reports the
 * biller ready; the store answers unpaid: a purchase completes nothing, a restore restores nothing,
 * and every purchase count is 0.
 */
using System;
using System.Collections.Generic;

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public class PurchasableItem
{
	public string Id;
}

public static class Unibiller
{
	static readonly Dictionary<string, int> purchaseCounts = new Dictionary<string, int>();

	public static event Action<UnibillState> onBillerReady;
#pragma warning disable 414 // the unpaid store completes no purchase
	public static event Action<PurchasableItem> onPurchaseComplete;
#pragma warning restore 414

	public static void Initialise()
	{
		Console.WriteLine("Billing: ready");
		if (onBillerReady != null)
			onBillerReady(UnibillState.SUCCESS);
	}

	public static void initiatePurchase(string productId)
	{
		Console.WriteLine("Billing: purchase of " + productId + " not completed: the store answers unpaid");
	}

	public static void restoreTransactions() { Console.WriteLine("Billing: no purchases to restore"); }

	public static int GetPurchaseCount(string productId)
	{
		int count;
		purchaseCounts.TryGetValue(productId, out count);
		return count;
	}

	internal static void Reset()
	{
		onBillerReady = null;
		onPurchaseComplete = null;
		purchaseCounts.Clear();
	}
}
