// Stand-in for the chat service's client (Rtm.RtmClient), not rebuilt: a connection of one user (the
// id the game gives, its personal channel) to the service at the address the manifest names. The
// server stand-in has no chat peer, so the service is the in-process RtmService: what a client sends
// reaches every connected listener of that channel. Answers and pushes arrive on the next frame, as
// they came from the network. Nothing is checked at sign-in.
using System;
using System.Collections.Generic;
using Rtm.Connection;

namespace Rtm
{
	public class RtmClient
	{
		readonly string endpoint;
		readonly HashSet<long> groups = new HashSet<long>();
		RtmService service;

		/// <summary>A message pushed to this user or to one of its channels.</summary>
		public event Action<Msg> OnMessage;

		/// <summary>Raised when the same user connects again elsewhere and this connection is closed.</summary>
		public event Action OnKickout;

		public RtmClient(string endpoint, long uid)
		{
			this.endpoint = endpoint;
			Uid = uid;
		}

		public long Uid { get; private set; }

		public bool IsConnected
		{
			get { return service != null; }
		}

		/// <summary>
		/// Connects and signs in; the callback hears on the next frame whether it worked, which it does
		/// not without an address.
		/// </summary>
		public void Connect(Action<bool> callback)
		{
			bool ok = !string.IsNullOrEmpty(endpoint);
			if (ok && service == null)
			{
				service = RtmService.At(endpoint);
				service.Login(this);
			}
			if (callback != null)
			{
				RtmCallbacks.Post(() => callback(ok));
			}
		}

		public void Close()
		{
			if (service != null)
			{
				service.Logout(this);
				service = null;
			}
		}

		/// <summary>Listens to a channel from now on.</summary>
		public void JoinGroup(long groupId)
		{
			groups.Add(groupId);
		}

		public void LeaveGroup(long groupId)
		{
			groups.Remove(groupId);
		}

		/// <summary>Sends to one user; false when not connected.</summary>
		public bool SendMessage(long to, string body)
		{
			if (service == null)
			{
				return false;
			}
			service.SendToUser(to, new Msg(body));
			return true;
		}

		/// <summary>Sends to a channel, which keeps it in its history; false when not connected.</summary>
		public bool SendGroupMessage(long groupId, string body)
		{
			if (service == null)
			{
				return false;
			}
			service.SendToGroup(groupId, new Msg(body));
			return true;
		}

		/// <summary>
		/// The channel's latest messages, newest first, to the callback on the next frame; false when not
		/// connected. A negative offset starts at the newest; any other skips that many of the newest.
		/// </summary>
		public bool GetGroupMessages(long groupId, int num, long offset, Action<MsgResult> callback)
		{
			if (service == null)
			{
				return false;
			}
			MsgResult result = new MsgResult(service.History(groupId, num, offset));
			RtmCallbacks.Post(() => callback(result));
			return true;
		}

		/// <summary>Which of these users are connected, to the callback on the next frame; false when not connected.</summary>
		public bool GetOnlineUsers(List<long> uids, Action<List<long>> callback)
		{
			if (service == null)
			{
				return false;
			}
			List<long> online = service.Online(uids);
			RtmCallbacks.Post(() => callback(online));
			return true;
		}

		internal bool InGroup(long groupId)
		{
			return groups.Contains(groupId);
		}

		internal void Push(Msg msg)
		{
			RtmCallbacks.Post(() =>
			{
				if (service != null && OnMessage != null)
				{
					OnMessage(msg);
				}
			});
		}

		internal void Kick()
		{
			service = null;
			RtmCallbacks.Post(() =>
			{
				if (OnKickout != null)
				{
					OnKickout();
				}
			});
		}
	}
}
