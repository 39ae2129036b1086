/*
 * Holds one local notification: its text, name, title, fire date, remaining time and config ID.
 * The factory fills it and NotificationManager reads it when sending.
 */
using System;
using I2.Loc;
using DB;

public class NotificationData
{
    private string _message;
    private DateTime _fireDate = DateTime.Now;

    private bool _isRepeatDay = false;

    /// <summary>
    /// Field initializers run for each new instance, so name and title take the localized game name
    /// in the language active at construction.
    /// </summary>
    private string _messageName = ScriptLocalization.Get("id_game_name", false);
    private string _messageTitle = ScriptLocalization.Get("id_game_name", false);


    public NotificationData() { }

    public NotificationData(string message)
    {
        Message = message;
    }

    public NotificationData(string message, DateTime fireDate)
    {
        Message = message;
        FireDate = fireDate;
    }

    public DateTime FireDate
    {
        get { return _fireDate; }
        set { _fireDate = value; }
    }

    /// <summary>
    /// A value of zero or less makes NotificationManager skip the notification.
    /// </summary>
    public int RemainTime { get; set; }

    public string MessageName
    {
        get { return _messageName; }
        set { _messageName = value; }
    }

    public string MessageTitle
    {
        get { return _messageTitle; }
        set { _messageTitle = value; }
    }

    public string Message
    {
        get { return _message; }
        set { _message = value; }
    }

    public bool IsRepeatDay
    {
        get { return _isRepeatDay; }
        set { _isRepeatDay = value; }
    }
       
    public string Data { set; get; }
    public string ID { set; get; }
    
    /// <summary>
    /// Keeps the calendar date of FireDate and replaces the time of day; with no arguments the time
    /// becomes midnight of that day. Out-of-range parts make the DateTime constructor throw.
    /// </summary>
    public void Delay(int hour = 0, int minute = 0, int second = 0)
    {
        int year = _fireDate.Year;
        int month = _fireDate.Month;
        int day = _fireDate.Day;
        DateTime newDate = new DateTime(year, month, day, hour, minute, second);

        this.FireDate = newDate;
    }

    public string GetJSonContent()
    {
        return string.Empty;
    }
}
