// Stand-in for a message of the chat service client (Rtm.Connection.Msg): the body that its sender
// sent, as the service hands it to each listener and keeps it in a channel's history.
namespace Rtm.Connection
{
	public class Msg
	{
		public string Body { get; private set; }

		internal Msg(string body)
		{
			Body = body;
		}
	}
}
