// Stand-in for the game's custom game server op "buy_gift" of messageType "store": a gift pack
// (stubs/Telbeto/Data/gifts.json) bought with hc, its contents given as a gift mail's are.
using System;
using System.Collections;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	public class GiftPackOps : CgsOps
	{
		public const int ERROR_UNKNOWN_GIFT = 124;
		public const int ERROR_NOT_ENOUGH_HC = 148;

		private const string DataFile = "gifts.json";

		public override void Register()
		{
			GameServer.RegisterOp("store", "buy_gift", BuyGift);
		}

		private static Hashtable BuyGift(CgsRequest request)
		{
			string id = request.GetString("id");
			Hashtable gift = Find(id);
			if (gift == null) throw new CgsError(ERROR_UNKNOWN_GIFT, "unknown gift " + id);
			double price = gift["hc"] is double ? (double)gift["hc"] : -1;
			ArrayList contents = Rewards.Parse(gift["contents"]);
			if (price < 0 || price != Math.Floor(price) || contents == null) throw new InvalidOperationException(DataFile + ": bad gift " + id);
			if (request.player.hc < price) throw new CgsError(ERROR_NOT_ENOUGH_HC, "not enough hc");

			request.player.AddCurrency(ServerPlayer.HC, -(int)price);
			ArrayList items = Rewards.Grant(request.player, contents);
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["id"] = id;
			Rewards.AddBalances(reply, request.player);
			reply["items"] = items;
			return reply;
		}

		// The pack of that id in the data, or null.
		private static Hashtable Find(string id)
		{
			ArrayList gifts = ServerData.Load(DataFile)["gifts"] as ArrayList;
			if (gifts == null) throw new InvalidOperationException(DataFile + " has no gifts");
			foreach (object g in gifts)
			{
				Hashtable gift = g as Hashtable;
				if (gift != null && id != null && gift["id"] as string == id) return gift;
			}
			return null;
		}
	}
}
