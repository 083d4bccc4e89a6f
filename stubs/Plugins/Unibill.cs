// Plain stand-in for the Unibill billing SDK. It reads the game's item list (the resource
// "unibillInventory", one item id a line), answers every purchase unpaid (failed), counts no
// purchase and restores none. Only a test's own call (RecordPurchase) records a purchase.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum UnibillState { SUCCESS, CRITICAL_ERROR }

public class PurchasableItem
{
	public string Id { get; }
	public string name => Id;
	internal PurchasableItem(string id) { Id = id; }
}

public static class Unibiller
{
	static readonly Dictionary<string, int> counts = new Dictionary<string, int>();
	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchasableItem> onPurchaseComplete;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<PurchasableItem> onPurchaseRefunded;
	public static event Action<bool> onTransactionsRestored;

	public static bool Initialised { get; private set; }
	public static PurchasableItem[] AllPurchasableItems { get; private set; } = new PurchasableItem[0];

	public static void Initialise()
	{
		var list = Resources.Load("unibillInventory", typeof(TextAsset)) as TextAsset;
		string text = list == null ? "" : System.Text.Encoding.UTF8.GetString(list.bytes);
		AllPurchasableItems = text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).Select(id => new PurchasableItem(id)).ToArray();
		Initialised = list != null;
		onBillerReady?.Invoke(Initialised ? UnibillState.SUCCESS : UnibillState.CRITICAL_ERROR);
	}

	public static PurchasableItem GetPurchasableItemById(string id) => AllPurchasableItems.FirstOrDefault(i => i.Id == id);
	public static int GetPurchaseCount(string id) => counts.TryGetValue(id, out int n) ? n : 0;
	public static void initiatePurchase(string id) => onPurchaseFailed?.Invoke(GetPurchasableItemById(id));
	public static void restoreTransactions() => onTransactionsRestored?.Invoke(true);
	public static void clearTransactions() => counts.Clear();

	/// <summary>A test's own call: records a paid purchase and reports it as the store would.</summary>
	internal static void RecordPurchase(string id)
	{
		counts[id] = GetPurchaseCount(id) + 1;
		onPurchaseComplete?.Invoke(GetPurchasableItemById(id));
	}

	/// <summary>Host side: a fresh start of the game forgets the listeners of earlier runs and every purchase.</summary>
	internal static void Reset()
	{
		onBillerReady = null; onPurchaseComplete = onPurchaseFailed = null; onTransactionsRestored = null;
		counts.Clear(); Initialised = false; AllPurchasableItems = new PurchasableItem[0];
	}
}
