// Stand-in for the game's custom game server ops of messageType "tapjoy": an offer wall's reward
// claimed by the game, its amount DES-encrypted (as src/Utils.cs DesEncrypt does), added to hc.
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	public class TapjoyOps : CgsOps
	{
		// The value did not decrypt to a positive whole amount.
		public const int ERROR_BAD_VALUE = 101;

		// Key and IV shared with the game.
		private static readonly byte[] Key = Encoding.ASCII.GetBytes("EW3gluon");

		public override void Register()
		{
			foreach (string op in new string[] { "claim_tapjoy", "claim_ad_colony", "claim_flurry", "claim_sponsorpay" })
			{
				GameServer.RegisterOp("tapjoy", op, Claim);
			}
		}

		private static Hashtable Claim(CgsRequest request)
		{
			int amount = Decrypt(request.GetString("value"));
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["hc_add"] = amount;
			reply["hc_current"] = request.player.AddCurrency(ServerPlayer.HC, amount);
			return reply;
		}

		/// <summary>The amount in the Base64 DES (CBC, PKCS7) text; CgsError(101) unless it is a number above 0.</summary>
		private static int Decrypt(string value)
		{
			string text;
			try
			{
				byte[] data = Convert.FromBase64String(value ?? string.Empty);
				using (DES des = DES.Create())
				using (ICryptoTransform decryptor = des.CreateDecryptor(Key, Key))
				{
					text = Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
				}
			}
			catch (FormatException)
			{
				throw new CgsError(ERROR_BAD_VALUE, "value is not encrypted text");
			}
			catch (CryptographicException)
			{
				throw new CgsError(ERROR_BAD_VALUE, "value does not decrypt");
			}
			int amount;
			if (!int.TryParse(text, out amount) || amount <= 0) throw new CgsError(ERROR_BAD_VALUE, "bad amount " + text);
			return amount;
		}
	}
}
