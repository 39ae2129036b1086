using System.Collections.Generic;

/// <summary>
/// A query on the local mail store: the filters in activeArguments apply in their order, each with
/// its value below.
/// </summary>
public class MailQueryArg
{
	public enum MailQueryArgs
	{
		Subject,
		FromUID,
		ToUID,
		FavStatus,
		ReadStatus,
		MailState,
		RetrievalLimit,
		StartMailId,
		StartCtime,
		TypeList
	}

	public List<MailQueryArgs> activeArguments = new List<MailQueryArgs>();
	public string subject;
	public long fromUID;
	public long toUID;
	public bool favStatus;
	public bool readStatus;
	public int mailState;
	public int retrievalLimit;
	public long startId;
	public long startCtime;
	public List<MailType> validTypes = new List<MailType>();
}
