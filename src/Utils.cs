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

	/// <summary>The MD5 of the text (UTF-8) as 32 lowercase hex digits, the signature the server checks.</summary>
	public static string Md5Encryt(string text)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
			StringBuilder hex = new StringBuilder();
			foreach (byte b in hash)
			{
				hex.Append(b.ToString("x2"));
			}
			return hex.ToString();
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

	/// <summary>A number with its thousands split, e.g. "12,500".</summary>
	public static string GetSplitNumberString(int value)
	{
		return value.ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>Sets the object's public fields from the table's values of the same names.</summary>
	public static void LoadFromTable(object target, Hashtable table, bool keepMissing)
	{
		foreach (System.Reflection.FieldInfo field in target.GetType().GetFields())
		{
			if (!table.ContainsKey(field.Name))
			{
				if (!keepMissing)
				{
					field.SetValue(target, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
				}
				continue;
			}
			field.SetValue(target, Convert.ChangeType(table[field.Name], field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
		}
	}

	/// <summary>
	/// Puts the colliders under the object in front of the others (a tutorial's layer catching the
	/// taps) or back, by their depth.
	/// </summary>
	public static void ChangeColliderZPos(GameObject go, bool front)
	{
		ChangeColliderZPos(go, front, -1f, 0f);
	}

	public static void ChangeColliderZPos(GameObject go, bool front, float frontZ, float backZ)
	{
		foreach (BoxCollider collider in go.GetComponentsInChildren<BoxCollider>(true))
		{
			collider.center = new Vector3(collider.center.x, collider.center.y, front ? frontZ : backZ);
		}
	}
}
