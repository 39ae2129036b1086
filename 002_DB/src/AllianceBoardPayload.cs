/*
 * One alliance board post: poster uid, portrait, name, text and ctime. Decode casts its argument
 * to a Hashtable and hands each key and field, by ref, to DatabaseTools.UpdateData to fill in.
 */
using DB;

public class AllianceBoardPayload
{
    public long uid;
    public int portrait;
    public string name;
    public string content;
    public long ctime;

    public void Decode(object data)
    {
        System.Collections.Hashtable hashtable = data as System.Collections.Hashtable;
        DatabaseTools.UpdateData(hashtable, "uid", ref uid);
        DatabaseTools.UpdateData(hashtable, "portrait", ref portrait);
        DatabaseTools.UpdateData(hashtable, "name", ref name);
        DatabaseTools.UpdateData(hashtable, "content", ref content);
        DatabaseTools.UpdateData(hashtable, "ctime", ref ctime);
    }
}
