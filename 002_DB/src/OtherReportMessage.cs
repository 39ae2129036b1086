/// <summary>
/// Report mail whose content is the localized form of the body's text key, shown as "Loading..."
/// until the body arrives. Setting content writes the text back and raises mailUpdated. Display
/// opens the report popup and then marks the mail read.
/// </summary>
public class OtherReportMessage : AbstractMailEntry
{
    public string content
    {
        get 
        {
            if (body == null)
                return "Loading...";
            else
                return Utils.XLAT(body["text"] as string);
        }
        set
        {
            if (!body.ContainsKey("text"))
                body.Add("text", string.Empty);
            body["text"] = value;

            if (mailUpdated != null)
                mailUpdated();
        }
    }

    public override string ToString()
    {
        return base.ToString() +
            "content=" + content;
    }

    public override void Display()
    {
        UI.UIManager.inst.OpenPopup("Report/OtherReportPopup", new BaseReportPopup.Parameter() { mail = this });
        base.Display();
    }
}
