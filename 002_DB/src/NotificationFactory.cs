/*
 * Builds NotificationData from a notification config entry, filling in the localized message and
 * copying the config ID that the manager uses for its per-ID send checks.
 */
using DB;
using I2.Loc;
using System.Collections.Generic;

public class NotificationFactory
{
    private static NotificationFactory _instance;

    private NotificationFactory()
    {
    }

    public static NotificationFactory Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new NotificationFactory();
            }
            return _instance;
        }
    }

    public NotificationData CreateData(string configId, int finishTime, params string[] values)
    {
        NotificationData data = new NotificationData();
        Dictionary<string, string> replaceValues = new Dictionary<string, string>();
        // Arguments become numbered keys from 1: the values ("Farm", "5") give {"1": "Farm", "2":
        // "5"} for GetLocalMessage to substitute.
        for (int i = 0; i < values.Length; i++)
        {
            replaceValues.Add((i + 1).ToString(), values[i]);
        }
        NotificationStaticInfo notificationInfo = ConfigManager.inst.DB_Notifications.GetData(configId);
        string message = string.Empty;
        if (replaceValues.Count > 0)
        {
            message = notificationInfo.GetLocalMessage(replaceValues);
        }
        else
        {
            // With no values, the plain localized message is used.
            message = notificationInfo.LocalMessage;
        }
        data.Message = message;
        // FireDate keeps its default; finishTime goes to RemainTime, which the sender uses.
        data.RemainTime = finishTime;
        data.ID = notificationInfo.ID;
        return data;
    }
}
