// Stand-in for the game's custom game server ops of messageType "tournament": the tournaments running
// (stubs/Telbeto/Data/tournaments.json). Each runs in periods of "period_hours" counted from the Unix
// epoch, so one is always running and ends when its current period does.
using System;
using System.Collections;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	public class TournamentOps : CgsOps
	{
		private const string DataFile = "tournaments.json";

		public override void Register()
		{
			GameServer.RegisterOp("tournament", "info", Info);
		}

		/// <summary>
		/// {"tournaments": [each as its data, with "end_time": Unix seconds]}, as
		/// TournamentManager.SetTournaments reads them.
		/// </summary>
		private static Hashtable Info(CgsRequest request)
		{
			ArrayList tournaments = new ArrayList();
			foreach (Hashtable data in (ArrayList)ServerData.Load(DataFile)["tournaments"])
			{
				tournaments.Add(Now(data));
			}
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["tournaments"] = tournaments;
			return reply;
		}

		/// <summary>The running tournament of the type (0 normal, 1 PvP), with its end time, or null.</summary>
		public static Hashtable Running(int type)
		{
			foreach (Hashtable data in (ArrayList)ServerData.Load(DataFile)["tournaments"])
			{
				if (Convert.ToInt32(data["type"]) == type) return Now(data);
			}
			return null;
		}

		// A copy of the tournament's data with the end of its current period.
		private static Hashtable Now(Hashtable data)
		{
			Hashtable tournament = new Hashtable(data);
			double period = Convert.ToDouble(data["period_hours"]) * 3600;
			double now = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
			tournament["end_time"] = (Math.Floor(now / period) + 1) * period;
			tournament.Remove("period_hours");
			return tournament;
		}
	}
}
