// Stand-in for the Unibill billing plug-in (app-store billing service). It answers unpaid: a purchase
// fails and a restore restores nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Unibill
{
	internal static class Namespace { }
}

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }
public enum UnibillError { }

public class PurchasableItem
{
	public string Id { get; internal set; }
	/// <summary>
	/// Receipt and prices are empty or zero here; Unibill gives the store's values.
	/// </summary>
	public string receipt { get { return ""; } }
	public string localizedPriceString { get { return ""; } }
	public string isoCurrencySymbol { get { return ""; } }
	public decimal priceInLocalCurrency { get { return 0m; } }
}

public static class Unibiller
{
	static PurchasableItem[] inventory = new PurchasableItem[0];

	public static event Action<UnibillState> onBillerReady;
	public static event Action<bool> onTransactionsRestored;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchasableItem> onPurchaseComplete;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<PurchasableItem> onPurchaseRefunded;

	/// <summary>The store's inventory: the non-consumable items that the game sells (set by the level).</summary>
	public static void SetInventory(params string[] nonConsumableIds)
	{
		inventory = nonConsumableIds.Select(id => new PurchasableItem { Id = id }).ToArray();
	}

	public static UnibillError[] Errors { get { return new UnibillError[0]; } }
	public static PurchasableItem[] AllNonConsumablePurchasableItems { get { return inventory; } }
	public static void Initialise() { onBillerReady?.Invoke(UnibillState.SUCCESS); }
	public static PurchasableItem GetPurchasableItemById(string id) { return inventory.FirstOrDefault(i => i.Id == id); }
	/// <summary>
	/// Always 0, so no item ever counts as owned; Unibill itself returns how many times the item
	/// has been bought.
	/// </summary>
	public static int GetPurchaseCount(string id) { return 0; }

	public static void initiatePurchase(PurchasableItem purchasable, string developerPayload)
	{
		UnityEngine.Debug.Log("Unibiller.initiatePurchase " + purchasable.Id + ": refused (unpaid)");
		onPurchaseFailed?.Invoke(purchasable);
	}

	public static void clearTransactions() { }

	public static void restoreTransactions()
	{
		UnityEngine.Debug.Log("Unibiller.restoreTransactions: nothing to restore");
		onTransactionsRestored?.Invoke(true);
	}
}
