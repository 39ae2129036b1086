/*
 * Tracks which friends are online and keeps a running online count. Init takes effect once: it
 * subscribes to the online and bye push events and to contact removal, then seeds the map from the
 * initial data. Later pushes flip single entries, and changes are announced through
 * onOnlineFriendStatuesChanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;

public class FriendStatuesManager
{
    private bool isInited = false;

    public int onlineFriendCount { get; private set; }

    public System.Action onOnlineFriendStatuesChanged;
    public Dictionary<long, bool> friendStatues;
    private HubPort onlinePort, offlinePort;

    public void Init(object orgData)
    {
        // A repeated call returns early, so handlers are not added twice and the new data is
        // ignored.
        if (isInited)
            return;

        MessageHub.inst.GetPortByAction("online").AddEvent(OnFriendOnlineRecived);
        MessageHub.inst.GetPortByAction("bye").AddEvent(OnFriendOfflineRecived);

        DB.DBManager.inst.DB_Contacts.onDataRemove += OnFriendRemoved;

        friendStatues = new Dictionary<long, bool>();
        onlineFriendCount = 0;
        UpdateOnlineStatues(orgData);

        isInited = true;
    }

    /// <summary>
    /// Unknown uids count as offline. This must run after Init, which creates the map.
    /// </summary>
    public bool IsUserOnline(long uid)
    {
        if (friendStatues.ContainsKey(uid))
            return friendStatues[uid];
        return false;
    }
        

    public System.Action onEndFreshOnlineStatues;
    /// <summary>
    /// On success the callback only raises onEndFreshOnlineStatues; the reply data is not read.
    /// </summary>
    public void FreshOnlineStatues()
    {
        MessageHub.inst.GetPortByAction("Player:getFriendsOnlineStatus").SendRequest(null, FreshOnlineStatuesCallback);
    }

    public void FreshOnlineStatuesCallback(bool result, object orgdata)
    { 
        if(result == true && onEndFreshOnlineStatues != null)
        {
            onEndFreshOnlineStatues();
        }
    }

    public void Logoff()
    {
        var port = MessageHub.inst.GetPortByAction("Player:bye");
        port.SendRequest(null);
    }

    private void Publish_onlineFriendsStatuesChanged()
    { 
        if(onOnlineFriendStatuesChanged != null)
        {
            onOnlineFriendStatuesChanged();
        }
    }
    public void OnFriendOnline(long onlineFriendUid)
    {
        // CheckUserId returns 0 for an unparseable payload, and such events are ignored.
        if (onlineFriendUid == 0) return;
        // An unseen uid is added as online and counted, and the next check then finds it true, so
        // it is counted once. For example, count 2 and unknown uid 7 give count 3 with one
        // published change.
        if (friendStatues.ContainsKey(onlineFriendUid) == false)
        {
            friendStatues.Add(onlineFriendUid, true);
            onlineFriendCount += 1;
            Publish_onlineFriendsStatuesChanged();
        }
        if (friendStatues[onlineFriendUid] == false)
        {
            friendStatues[onlineFriendUid] = true;
            onlineFriendCount += 1;
            Publish_onlineFriendsStatuesChanged();
        }
    }

    public void OnFriendOffline(long offlineFriendUid)
    {
        if (offlineFriendUid == 0) return;

        // An unseen uid is recorded as offline without touching the count. Only an
        // online-to-offline switch decrements it.
        if (friendStatues.ContainsKey(offlineFriendUid) == false)
        {
            friendStatues.Add(offlineFriendUid, false);
            Publish_onlineFriendsStatuesChanged();
        }
        if (friendStatues[offlineFriendUid] == true)
        {
            friendStatues[offlineFriendUid] = false;
            onlineFriendCount -= 1;
            Publish_onlineFriendsStatuesChanged();
        }
    }


    /// <summary>
    /// Sets each uid from a hashtable of uid to boolean strings, then recounts the true entries and
    /// publishes only if the total changed. For example, {5:true, 6:false} on an empty map gives
    /// count 1.
    /// </summary>
    private void UpdateOnlineStatues(object orgdata)
    {
        Hashtable data;
        if (DatabaseTools.CheckAndParseOrgData(orgdata, out data))
        {
            foreach (object uidO in data.Keys)
            {
                long uid = long.Parse(uidO.ToString());
                var result = bool.Parse(data[uidO].ToString());
                if (friendStatues.ContainsKey(uid))
                {
                    friendStatues[uid] = result;
                }
                else
                {
                    friendStatues.Add(uid, result);
                }
            }
        }
        int number = 0;
        foreach (long uid in friendStatues.Keys)
        {
            if (friendStatues[uid]) number += 1;
        }
        if (number != onlineFriendCount)
        {
            onlineFriendCount = number;
            Publish_onlineFriendsStatuesChanged();
        }
    }

    private void OnFriendOnlineRecived(object orgdata)
    {
        OnFriendOnline(CheckUserId(orgdata));
    }

    private void OnFriendOfflineRecived(object orgdata)
    {
        OnFriendOffline(CheckUserId(orgdata));
    }


    void OnFriendRemoved(long uid)
    {
        if (friendStatues.ContainsKey(uid))
        {
            // Lowers the count only if the removed friend was online, and publishes nothing.
            onlineFriendCount -= friendStatues[uid] ? 1 : 0;
            friendStatues.Remove(uid);
        }
    }

    /// <summary>
    /// Returns the payload's uid, or 0 when the payload does not parse or the uid is not numeric.
    /// </summary>
    long CheckUserId(object orgdata)
    {
        Hashtable data;
        long resultUid;
        if (DatabaseTools.CheckAndParseOrgData(orgdata, out data)
                && long.TryParse(data["uid"].ToString(), out resultUid))
        {
            return resultUid;
        }
        else
        {
            return 0;
        }
    }

}
