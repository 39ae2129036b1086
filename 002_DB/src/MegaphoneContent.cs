/*
 * Pairs a sender name with a message line; IsEmpty is true when either value is null.
 */
using UnityEngine;

public class MegaphoneContent  {

    public MegaphoneContent(string userName, string message)
    {
        this.UserName = userName;
        this.Content = message;
    }
    public string UserName { get; set; }
    public string Content { get; set; }
    public bool IsEmpty()
    {
        return UserName == null || Content == null;
    }
}
