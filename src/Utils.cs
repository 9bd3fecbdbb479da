using UnityEngine;
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using zenmetor.Telbeto;

/// <summary>
/// Helpers shared by the screens and managers: custom game server requests and their errors, and the
/// DES encryption of values the server checks.
/// </summary>
public static class Utils
{
	/// <summary>Seconds a custom game server request may take.</summary>
	public const float CGS_TIMEOUT = 30f;

	// Key (and IV) shared with the game's server.
	private const string DES_KEY = "EW3gluon";

	public static void CustomGameServerMessage(string payload, string cgsId, CustomGameServerMessageMessage.OnResponse callback)
	{
		Gluon.Instance.CustomGameServerMessage(payload, cgsId, callback, CGS_TIMEOUT);
	}

	/// <summary>The text DES-encrypted (CBC, PKCS7) with the shared key, as Base64.</summary>
	public static string DesEncrypt(string text)
	{
		byte[] key = Encoding.ASCII.GetBytes(DES_KEY);
		using (DES des = DES.Create())
		using (ICryptoTransform encryptor = des.CreateEncryptor(key, key))
		{
			byte[] data = Encoding.UTF8.GetBytes(text);
			return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
		}
	}

	/// <summary>
	/// The error code of a failed custom game server reply ({"error_code": N, ...}), or an empty
	/// string when the payload holds none.
	/// </summary>
	public static string GetCGSErrorCode(object payload)
	{
		var reply = payload == null ? null : Zenmetor.Utils.EW3Json.jsonDecode(payload.ToString()) as Hashtable;
		if (reply == null || reply["error_code"] == null)
		{
			return string.Empty;
		}
		return Convert.ToInt32(reply["error_code"]).ToString();
	}

	/// <summary>
	/// The parts of a friend mail's body ({"opcode", "sender", "nickname"}): what it asks, and who sent
	/// it. Missing parts read as empty.
	/// </summary>
	public static void DecodeMailBody(string body, out string opcode, out string sender, out string nickname)
	{
		var table = Zenmetor.Utils.EW3Json.jsonDecode(body) as Hashtable ?? new Hashtable();
		opcode = table["opcode"] as string ?? string.Empty;
		sender = table["sender"] as string ?? string.Empty;
		nickname = table["nickname"] as string ?? string.Empty;
	}
}
