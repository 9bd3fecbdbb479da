using System.Collections;

/// <summary>
/// One slot of the soul store as the server lists it: the item and how many, the currency it is
/// priced in (SOUL_STORE_CURRENCY_TYPE: 0 soul shards, 1 hc), its price and its discount price (0
/// when none). A sold slot has a count of 0.
/// </summary>
public class SoulStoreItem
{
	public string _itemid;
	public int _count;
	public int _currencyType;
	public int _prize;
	public int _discount;

	/// <summary>A slot of the server's reply: {"item_id", "count", "currency_type", "price", "discount", "sold"}.</summary>
	public void LoadFrom(Hashtable slot)
	{
		_itemid = (string)slot["item_id"];
		_count = (slot["sold"] is bool && (bool)slot["sold"]) ? 0 : (int)(double)slot["count"];
		_currencyType = (int)(double)slot["currency_type"];
		_prize = (int)(double)slot["price"];
		_discount = (int)(double)slot["discount"];
	}
}
