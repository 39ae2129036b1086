/// <summary>
/// The mailbox a mail belongs to, as the server numbers it in a mail's "category" field.
/// </summary>
public enum MailCategory
{
	System
}
