/// <summary>
/// A mail's state, as the server numbers it in a mail's "status" field; the mail code stores and
/// compares it as a number.
/// </summary>
public enum MailStatus
{
}
