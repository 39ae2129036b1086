// Stand-in for the network side of the chat service client (Rtm): the client's answers and pushes
// came from its connection, later than the call. Here the hidden "RtmClient" object does (NextFrame).
using System;

namespace Rtm
{
	internal static class RtmCallbacks
	{
		internal static void Post(Action delivery)
		{
			NextFrame.Post("RtmClient", delivery);
		}
	}
}
