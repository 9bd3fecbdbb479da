// Stand-in for the game's custom game server (CGS, in-process, behind the zenmetor.Telbeto SDK
// stand-in): a JSON op names its handler by "messageType" and "op_type"; each area's handlers are
// a CgsOps class under stubs/Telbeto/Ops/, found and registered when the server starts or resets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Zenmetor.Utils;
using zenmetor.Telbeto;

namespace zenmetor.Telbeto.Server
{
	/// <summary>One area's ops; Register adds its handlers with GameServer.RegisterOp.</summary>
	public abstract class CgsOps
	{
		public abstract void Register();
	}

	/// <summary>A game-logic refusal: the reply fails with {"error_code": code, "op_type": op}.</summary>
	public class CgsError : Exception
	{
		public int code;

		public CgsError(int code) : this(code, "error " + code)
		{
		}

		public CgsError(int code, string description) : base(description)
		{
			this.code = code;
		}
	}

	/// <summary>An op as its handler sees it: the calling player's record and the decoded payload.</summary>
	public class CgsRequest
	{
		public ServerPlayer player;
		public Hashtable payload;
		public string messageType;
		public string opType;

		/// <summary>The payload's text value, or null.</summary>
		public string GetString(string key)
		{
			return payload[key] as string;
		}

		/// <summary>The payload's whole number; throws CgsError(errorCode) when it is missing or not one.</summary>
		public int GetInt(string key, int errorCode)
		{
			object value = payload[key];
			double d;
			if (value is double) d = (double)value;
			else if (!(value is string) || !double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) throw new CgsError(errorCode, key + " is not a number");
			if (d != Math.Floor(d) || d < int.MinValue || d > int.MaxValue) throw new CgsError(errorCode, key + " is not a whole number");
			return (int)d;
		}
	}

	public static partial class GameServer
	{
		// Error codes of the server itself (3: the op broke down or a server operation refused);
		// the ops' own codes start at 100.
		public const int ERROR_UNKNOWN_OP = 1;
		public const int ERROR_BAD_PAYLOAD = 2;
		public const int ERROR_OP_FAILED = 3;

		private static Dictionary<string, Func<CgsRequest, Hashtable>> _ops;

		public static void RegisterOp(string messageType, string opType, Func<CgsRequest, Hashtable> handler)
		{
			Ops()[messageType + "/" + opType] = handler;
		}

		private static Dictionary<string, Func<CgsRequest, Hashtable>> Ops()
		{
			if (_ops == null)
			{
				_ops = new Dictionary<string, Func<CgsRequest, Hashtable>>();
				foreach (Type type in typeof(GameServer).Assembly.GetTypes())
				{
					if (type.IsSubclassOf(typeof(CgsOps)) && !type.IsAbstract) ((CgsOps)Activator.CreateInstance(type)).Register();
				}
			}
			return _ops;
		}

		// Drops the ops a test added; the areas register again on the next op.
		private static void ResetOps()
		{
			_ops = null;
		}

		/// <summary>
		/// Runs the op that the JSON payload names, as the player, and returns the reply's JSON
		/// text; a refusal throws ServerError whose payload is {"error_code": N, "op_type": op}.
		/// </summary>
		public static string RunOp(string playerId, string payload)
		{
			CgsRequest request = new CgsRequest();
			request.player = RequirePlayer(playerId);
			request.payload = EW3Json.jsonDecode(payload) as Hashtable;
			if (request.payload == null) throw Failure(ErrorType.INVALID_REQUEST_MESSAGE, ERROR_BAD_PAYLOAD, null, "payload is not a JSON object");
			request.messageType = request.GetString("messageType");
			request.opType = request.GetString("op_type");
			Func<CgsRequest, Hashtable> handler;
			if (request.messageType == null || request.opType == null || !Ops().TryGetValue(request.messageType + "/" + request.opType, out handler))
			{
				throw Failure(ErrorType.INVALID_REQUEST_MESSAGE, ERROR_UNKNOWN_OP, request.opType, "unknown op");
			}
			try
			{
				return EW3Json.jsonEncode(handler(request) ?? new Hashtable());
			}
			catch (CgsError e)
			{
				throw Failure(ErrorType.CANNOT_PROCESS_REQUEST, e.code, request.opType, e.Message);
			}
			catch (ServerError e)
			{
				throw Failure(e.errorType, ERROR_OP_FAILED, request.opType, e.Message);
			}
			catch (Exception e)
			{
				Debug.LogError("CGS op " + request.opType + " failed: " + e);
				throw Failure(ErrorType.UNKNOWN_ERROR, ERROR_OP_FAILED, request.opType, e.Message);
			}
		}

		private static ServerError Failure(ErrorType errorType, int code, string opType, string description)
		{
			Hashtable reply = new Hashtable();
			reply["error_code"] = code;
			reply["op_type"] = opType ?? string.Empty;
			return new ServerError(errorType, description, EW3Json.jsonEncode(reply));
		}
	}
}
