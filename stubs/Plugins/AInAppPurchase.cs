// Stand-in for the maker's in-app purchase plugin (Zenmetor.Plugins.AInAppPurchase, the store's
// billing): there is no store here, so every purchase ends unpaid and grants nothing; the answer comes
// on the next frame, to the request's callback. Only a test's own call
// (CompleteNextPurchaseForTest, internal: out of the host's reach) makes the next request for a
// product end paid; the server stand-in's verify grants only such a paid order, once.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Game.Tests")]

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
		// Paid orders not yet verified: order id -> product id.
		private static readonly Dictionary<string, string> _paidOrders = new Dictionary<string, string>();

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
				_paidOrders[result.orderId] = productId;
			}
			else
			{
				result = new PurchaseResult(productId, itemType, false, null, "billing unavailable: no store on this machine");
			}
			Analytics.Record("AInAppPurchase", "RequestPurchase " + productId + (result.paid ? " paid " + result.orderId : " unpaid"));
			PluginRunner.Post(() => { if (callback != null) callback(result); });
		}

		/// <summary>Test hook: the next request for this product ends paid (each call marks one request).</summary>
		internal static void CompleteNextPurchaseForTest(string productId)
		{
			int marks;
			_paidForTest.TryGetValue(productId, out marks);
			_paidForTest[productId] = marks + 1;
		}

		/// <summary>True once for an order that ended paid for this product; the order is then used up.</summary>
		internal static bool TakePaidOrder(string orderId, string productId)
		{
			string paidFor;
			if (orderId == null || !_paidOrders.TryGetValue(orderId, out paidFor) || paidFor != productId) return false;
			_paidOrders.Remove(orderId);
			return true;
		}
	}
}
