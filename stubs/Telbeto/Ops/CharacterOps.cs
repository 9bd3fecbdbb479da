// Stand-in for the game's custom game server ops of the character selection and the player's
// profile: the mage's price and its unlock with hard currency ("get_unlock_mage_price" and
// "unlock_mage" of messageType "store"; the price in stubs/Telbeto/Data/characters.json), the class
// the player now plays ("change_character") and what others see of each class ("save_profile") of
// messageType "player", kept in the player's attributes "class" and "playerProfile".
using System;
using System.Collections;
using Zenmetor.Utils;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	public class CharacterOps : CgsOps
	{
		public const int ERROR_NOT_ENOUGH_HC = 148;
		public const int ERROR_MAGE_UNLOCKED = 701;
		public const int ERROR_BAD_CLASS = 702;
		public const int ERROR_BAD_PROFILE = 703;

		/// <summary>The player classes: 0 mage, 1 warrior, 2 monk.</summary>
		public const int CLASS_COUNT = 3;
		public const string ClassAttribute = "class";
		public const string ProfileAttribute = "playerProfile";

		private const string DataFile = "characters.json";

		public override void Register()
		{
			GameServer.RegisterOp("store", "get_unlock_mage_price", GetUnlockMagePrice);
			GameServer.RegisterOp("store", "unlock_mage", UnlockMage);
			GameServer.RegisterOp("player", "change_character", ChangeCharacter);
			GameServer.RegisterOp("player", "save_profile", SaveProfile);
		}

		private static int MagePrice()
		{
			object price = ServerData.Load(DataFile)["unlock_mage_price"];
			if (!(price is double)) throw new InvalidOperationException(DataFile + " has no unlock_mage_price");
			return (int)(double)price;
		}

		/// <summary>{"price": the hc the mage costs}.</summary>
		private static Hashtable GetUnlockMagePrice(CgsRequest request)
		{
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["price"] = MagePrice();
			return reply;
		}

		/// <summary>Takes the price in hc and unlocks the mage, once; the reply has the balances ("hc_current", ...).</summary>
		private static Hashtable UnlockMage(CgsRequest request)
		{
			if (request.player.mageUnlocked) throw new CgsError(ERROR_MAGE_UNLOCKED, "the mage is unlocked already");
			int price = MagePrice();
			if (request.player.hc < price) throw new CgsError(ERROR_NOT_ENOUGH_HC, "not enough hc");

			request.player.AddCurrency(ServerPlayer.HC, -price);
			request.player.mageUnlocked = true;
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			Rewards.AddBalances(reply, request.player);
			return reply;
		}

		/// <summary>The player now plays the class "class" (0 to 2).</summary>
		private static Hashtable ChangeCharacter(CgsRequest request)
		{
			int playerClass = request.GetInt("class", ERROR_BAD_CLASS);
			if (playerClass < 0 || playerClass >= CLASS_COUNT) throw new CgsError(ERROR_BAD_CLASS, "no class " + playerClass);

			GameServer.SetAttribute(request.player.id, ClassAttribute, playerClass.ToString());
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["class"] = playerClass;
			return reply;
		}

		/// <summary>
		/// "classes": each class's {"level" (1 or more), "gs" (0 or more)} in class order, kept as the
		/// player's "playerProfile" that other players read.
		/// </summary>
		private static Hashtable SaveProfile(CgsRequest request)
		{
			ArrayList classes = request.payload["classes"] as ArrayList;
			if (classes == null || classes.Count != CLASS_COUNT) throw new CgsError(ERROR_BAD_PROFILE, "classes must list " + CLASS_COUNT + " classes");
			ArrayList profile = new ArrayList();
			foreach (object c in classes)
			{
				Hashtable entry = c as Hashtable;
				int level = Whole(entry, "level");
				int gs = Whole(entry, "gs");
				if (level < 1 || gs < 0) throw new CgsError(ERROR_BAD_PROFILE, "a class has level " + level + " and gs " + gs);
				Hashtable saved = new Hashtable();
				saved["level"] = level;
				saved["gs"] = gs;
				profile.Add(saved);
			}

			GameServer.SetAttribute(request.player.id, ProfileAttribute, EW3Json.jsonEncode(profile));
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			return reply;
		}

		// The entry's whole number of that key; a class entry without one is refused.
		private static int Whole(Hashtable entry, string key)
		{
			object value = entry == null ? null : entry[key];
			if (!(value is double) || (double)value != Math.Floor((double)value)) throw new CgsError(ERROR_BAD_PROFILE, "a class has no whole " + key);
			return (int)(double)value;
		}
	}
}
