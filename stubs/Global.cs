// Stand-in for the billing and sign-in plug-in: no store or account service; purchases answer unpaid unless a test completes them.
using System;
using System.Collections.Generic;

public static class Global {
	public enum SKPaymentTransactionState { Purchasing, Purchased, Failed, Deferred, Canceled }

	public class StoreProduct {
		public string price;
	}

	public static event Action<string, SKPaymentTransactionState> TransactionUpdateEvent;
	/// The last transaction state seen per product id.
	public static Dictionary<string, SKPaymentTransactionState> transactionStates = new Dictionary<string, SKPaymentTransactionState>();

	public static void GetStoreProducts(string[] ids, Action<Dictionary<string, StoreProduct>> callback) {
		var products = new Dictionary<string, StoreProduct>();
		foreach (var id in ids) products[id] = new StoreProduct { price = "$0.99" };
		callback?.Invoke(products);
	}

	/// No billing here: the request answers Purchasing, then Failed.
	public static void RequestProductPayment(string productId) {
		Raise(productId, SKPaymentTransactionState.Purchasing);
		Raise(productId, SKPaymentTransactionState.Failed);
	}

	public static bool IsTransactionDeferred(string productId) =>
		transactionStates.TryGetValue(productId, out var s) && s == SKPaymentTransactionState.Deferred;

	/// Test hook: records the state for the product and raises TransactionUpdateEvent; for Purchased
	/// it first applies the receipt (GameData.ApplyPurchase, quantity 1). The only way a purchase succeeds.
	public static void SetTestTransactionState(string productId, SKPaymentTransactionState state) {
		if (state == SKPaymentTransactionState.Purchased)
			GameData.ApplyPurchase(new IAP.InAppPurchaseReceipt { product_id = productId, quantity = 1 });
		Raise(productId, state);
	}

	static void Raise(string productId, SKPaymentTransactionState state) {
		transactionStates[productId] = state;
		TransactionUpdateEvent?.Invoke(productId, state);
	}

	/// A test may set this to act as a signed-in user.
	public static bool UserSignedIn = false;
	/// True when no sign-in attempt is pending.
	public static bool UserSignInComplete = true;
	public static event Action<bool> SignedInEvent;

	/// No account service: the attempt completes at once as not signed in.
	public static void SignIn() {
		UserSignedIn = false;
		UserSignInComplete = true;
		SignedInEvent?.Invoke(false);
	}
}
