// Stand-in for the game's custom game server ops "event_state" and "event_config" of messageType
// "gacha": the gacha event (stubs/Telbeto/Data/gacha_event.json), the same for every player while it
// runs. Both answer the event's id, whether it runs now and its whole seconds left.
using System;
using System.Collections;
using System.Globalization;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	public class GachaEventOps : CgsOps
	{
		private const string DataFile = "gacha_event.json";

		public override void Register()
		{
			GameServer.RegisterOp("gacha", "event_state", State);
			GameServer.RegisterOp("gacha", "event_config", State);
		}

		private static Hashtable State(CgsRequest request)
		{
			Hashtable data = ServerData.Load(DataFile);
			string id = data["event_id"] as string;
			if (string.IsNullOrEmpty(id)) throw new InvalidOperationException(DataFile + " has no event_id");
			DateTime start = Time(data, "start_time");
			DateTime end = Time(data, "end_time");
			DateTime now = DateTime.UtcNow;
			TimeSpan left = end - now;

			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["event_id"] = id;
			reply["active"] = now >= start && left > TimeSpan.Zero;
			reply["time_left"] = left > TimeSpan.Zero ? (long)Math.Ceiling(left.TotalSeconds) : 0;
			return reply;
		}

		private static DateTime Time(Hashtable data, string key)
		{
			DateTime time;
			if (!DateTime.TryParseExact(data[key] as string, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time))
			{
				throw new InvalidOperationException(DataFile + ": bad " + key);
			}
			return time;
		}
	}
}
