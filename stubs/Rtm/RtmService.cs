// Stand-in for the chat service itself (the RTM server), kept in-process because the server
// stand-in has no chat peer: one service per address from the manifest. It keeps who is connected
// and each channel's history, delivers a group message to every connected member of that channel and
// a personal one to every connection of that user, and signs out an older connection of a user who
// connects again. What is posted to the server stand-in at that address reaches every connected
// user (ServerPushes).
using System.Collections.Generic;
using Rtm.Connection;

namespace Rtm
{
	internal class RtmService
	{
		static readonly Dictionary<string, RtmService> services = new Dictionary<string, RtmService>();

		readonly List<RtmClient> clients = new List<RtmClient>();
		readonly Dictionary<long, List<Msg>> history = new Dictionary<long, List<Msg>>();
		ServerPushes pushes;

		internal static RtmService At(string endpoint)
		{
			RtmService service;
			if (!services.TryGetValue(endpoint, out service))
			{
				service = new RtmService();
				services[endpoint] = service;
			}
			if (service.pushes == null)
			{
				service.pushes = ServerPushes.Start(endpoint, service);
			}
			return service;
		}

		/// <summary>Connects the client; an earlier connection of the same user is kicked out.</summary>
		internal void Login(RtmClient client)
		{
			foreach (RtmClient other in clients.ToArray())
			{
				if (other.Uid == client.Uid)
				{
					clients.Remove(other);
					other.Kick();
				}
			}
			clients.Add(client);
		}

		internal void Logout(RtmClient client)
		{
			clients.Remove(client);
		}

		internal void SendToUser(long to, Msg msg)
		{
			foreach (RtmClient client in clients)
			{
				if (client.Uid == to)
				{
					client.Push(msg);
				}
			}
		}

		internal void SendToEveryone(Msg msg)
		{
			foreach (RtmClient client in clients)
			{
				client.Push(msg);
			}
		}

		internal void SendToGroup(long groupId, Msg msg)
		{
			List<Msg> list;
			if (!history.TryGetValue(groupId, out list))
			{
				list = new List<Msg>();
				history[groupId] = list;
			}
			list.Add(msg);
			foreach (RtmClient client in clients)
			{
				if (client.InGroup(groupId))
				{
					client.Push(msg);
				}
			}
		}

		/// <summary>
		/// Up to num messages of the channel, newest first; a negative offset starts at the newest, any
		/// other skips that many of the newest.
		/// </summary>
		internal List<Msg> History(long groupId, int num, long offset)
		{
			List<Msg> result = new List<Msg>();
			List<Msg> list;
			if (history.TryGetValue(groupId, out list))
			{
				long skip = offset < 0 ? 0 : offset;
				for (long i = list.Count - 1 - skip; i >= 0 && result.Count < num; i--)
				{
					result.Add(list[(int)i]);
				}
			}
			return result;
		}

		internal List<long> Online(List<long> uids)
		{
			List<long> result = new List<long>();
			foreach (long uid in uids)
			{
				if (clients.Exists(c => c.Uid == uid) && !result.Contains(uid))
				{
					result.Add(uid);
				}
			}
			return result;
		}
	}
}
