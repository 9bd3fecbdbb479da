// Stand-in for the maker's in-app purchase plugin (Zenmetor.Plugins.AInAppPurchase, the store's
// billing): there is no store here, so every purchase ends unpaid and grants nothing; the answer comes
// on the next frame, to the request's callback and to PurchaseFinished. Only a test's own call
// (CompleteNextPurchaseForTest) makes the next request for a product end paid.
using System;
using System.Collections.Generic;

namespace Zenmetor.Plugins.AInAppPurchase
{
	public enum ItemType
	{
		ItemType_INAPP
	}

	/// <summary>How a purchase request ended.</summary>
	public class PurchaseResult
	{
		public readonly string productId;
		public readonly ItemType itemType;
		/// <summary>True only when the store took the payment.</summary>
		public readonly bool paid;
		/// <summary>The store's order id of a paid purchase; null when unpaid.</summary>
		public readonly string orderId;
		/// <summary>Why it ended unpaid; null when paid.</summary>
		public readonly string error;

		internal PurchaseResult(string productId, ItemType itemType, bool paid, string orderId, string error)
		{
			this.productId = productId;
			this.itemType = itemType;
			this.paid = paid;
			this.orderId = orderId;
			this.error = error;
		}
	}

	public static class AInAppPurchase
	{
		private static readonly Dictionary<string, int> _paidForTest = new Dictionary<string, int>();
		private static int _orders;

		/// <summary>Raised for every request that ends, paid or not, after its callback.</summary>
		public static event Action<PurchaseResult> PurchaseFinished;

		public static void RequestPurchase(string productId, ItemType itemType, Action<PurchaseResult> callback)
		{
			PurchaseResult result;
			int marks;
			if (productId != null && _paidForTest.TryGetValue(productId, out marks))
			{
				if (marks == 1) _paidForTest.Remove(productId);
				else _paidForTest[productId] = marks - 1;
				_orders++;
				result = new PurchaseResult(productId, itemType, true, "test-order-" + _orders, null);
			}
			else
			{
				result = new PurchaseResult(productId, itemType, false, null, "billing unavailable: no store on this machine");
			}
			Analytics.Record("AInAppPurchase", "RequestPurchase " + productId + (result.paid ? " paid " + result.orderId : " unpaid"));
			PluginRunner.Post(() => Finish(result, callback));
		}

		/// <summary>Test hook: the next request for this product ends paid (each call marks one request).</summary>
		public static void CompleteNextPurchaseForTest(string productId)
		{
			int marks;
			_paidForTest.TryGetValue(productId, out marks);
			_paidForTest[productId] = marks + 1;
		}

		private static void Finish(PurchaseResult result, Action<PurchaseResult> callback)
		{
			if (callback != null) callback(result);
			Action<PurchaseResult> handler = PurchaseFinished;
			if (handler != null) handler(result);
		}
	}
}
