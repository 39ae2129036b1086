// Stand-in for the chat service client's history answer (Rtm.Connection.MsgResult): the messages of
// a channel, newest first.
using System.Collections.Generic;

namespace Rtm.Connection
{
	public class MsgResult
	{
		public List<Msg> Msgs { get; private set; }

		internal MsgResult(List<Msg> msgs)
		{
			Msgs = msgs;
		}
	}
}
