/*
 * Keeps the host player's contact lists in memory, filled from server data and changed locally
 * while each change is queued to the server through NetApi. LoadData restores the locally saved
 * recent contacts, then sorts each server entry into friends, inviteds, blockeds or blockedBy by
 * its status code. The add, accept, block and remove methods edit those dictionaries and enqueue
 * one matching request. The recent list, currents, lives only in PlayerPrefs: AddCurrents reorders
 * it, SaveCurrents writes it and LoadCurrents reads it back.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ContactData
{
    /// <summary>
    /// Recently contacted players, most recent first; persisted by SaveCurrents and restored by
    /// LoadCurrents.
    /// </summary>
    public List<PlayerInfo> currents;
    /// <summary>
    /// All four dictionaries are keyed by uid.
    /// </summary>
    public Dictionary<long, PlayerInfo> friends;
    public Dictionary<long, PlayerInfo> inviteds;
    public Dictionary<long, PlayerInfo> blockeds;
    public Dictionary<long, PlayerInfo> blockedBy;
    public ContactData()
    {
        currents = new List<PlayerInfo>();
        friends = new Dictionary<long, PlayerInfo>();
        inviteds = new Dictionary<long, PlayerInfo>();
        blockeds = new Dictionary<long, PlayerInfo>();
        blockedBy = new Dictionary<long, PlayerInfo>();
    }

    /// <summary>
    /// Determines whether this instance is friend.
    /// </summary>
    /// <returns><c>true</c> if this instance is friend the specified player; otherwise, <c>false</c>.</returns>
    /// <param name="userName">User name.</param>
    public bool IsFriend(string userName)
    {
        // Friends are keyed by uid, so a lookup by name scans every friend; cost grows with the
        // friend count.
        foreach (PlayerInfo player in friends.Values)
        {
            if (player.userName == userName)
                return true;
        }
        return false;
    }

    public void LoadData(object data)
    {
        // Recent contacts are loaded before the null check, so they are restored even when the
        // server data is missing.
        LoadCurrents();
        if (data == null)
        {
            Debug.LogError("NULL Contact content");
            return;
        }

        int status;
        long uid;
        string userName;
        ArrayList list = data as ArrayList;
        {
            for (int i = 0, len = list.Count; i < len; ++i)
            {
                if (list[i] is Hashtable)
                {
                    Hashtable contact = list[i] as Hashtable;
                    // Each entry needs contacts_uid, contact_status and name; a missing key or a
                    // non-numeric value throws and stops the remaining entries.
                    uid = long.Parse(contact["contacts_uid"].ToString());
                    status = int.Parse(contact["contact_status"].ToString());
                    userName = contact["name"].ToString();

                    PlayerInfo player = new PlayerInfo(uid);
                    player.userName = userName;

                    // Status codes outside 0 to 3 drop the entry, and a uid repeated within one
                    // status makes Dictionary.Add throw.
                    switch (status)
                    {
                        //friends
                        case 0:
                            friends.Add(player.uid, player);
                            break;
                        //inviteds
                        case 1:
                            inviteds.Add(player.uid, player);
                            break;
                        //blockeds
                        case 2:
                            blockeds.Add(player.uid, player);
                            break;
                        //blockedBy
                        case 3:
                            blockedBy.Add(player.uid, player);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }

    public void AddContact(PlayerInfo player)
    {
        if (player != null)
        {
            Debug.LogError("Adding playing: " + player.uid);
            // A player already among friends is neither re-added nor sent again, so repeated calls
            // produce a single Player:addContacts request.
            if (!friends.ContainsKey(player.uid))
            {
                friends.Add(player.uid, player);
                Hashtable param = new Hashtable();
                param.Add("uid", PlayerData.inst.hostPlayer.uid);
                param.Add("contacts_uid", player.uid);
                NetApi.inst.Enqueue("Player:addContacts", param, null);
            }
        }
    }

    public void AgreeInvited(PlayerInfo player)
    {
        if (player != null)
        {
            // Only a pending invitation can be accepted; without one nothing changes and no
            // request is sent. friends.Add throws if the uid is already a friend.
            if (!inviteds.ContainsKey(player.uid))
            {
                return;
            }
            inviteds.Remove(player.uid);
            friends.Add(player.uid, player);
            Hashtable param = new Hashtable();
            param.Add("uid", PlayerData.inst.hostPlayer.uid);
            param.Add("contacts_uid", player.uid);
            NetApi.inst.Enqueue("Player:acceptContacts", param, null);
        }
    }

    /// <summary>
    /// Only acts when the blocked state would change; the block flag false removes from blockeds
    /// and sends "unblock".
    /// </summary>
    public void BlockUser(PlayerInfo player, bool block = true)
    {
        // A null player or a uid of -1 is ignored here and in RemoveUser.
        if (player != null && player.uid != -1)
        {
            if (block != blockeds.ContainsKey(player.uid))
            {
                if (!block)
                    blockeds.Remove(player.uid);
                else
                    blockeds.Add(player.uid, player);
                // Blocking and unblocking both drop the player from friends and inviteds, so
                // unblocking does not bring back a former friendship or invitation.
                if (friends.ContainsKey(player.uid))
                    friends.Remove(player.uid);
                if (inviteds.ContainsKey(player.uid))
                    inviteds.Remove(player.uid);

                string operate = block ? "block" : "unblock";
                Hashtable param = new Hashtable();
                param.Add("uid", PlayerData.inst.hostPlayer.uid);
                param.Add("operate", operate);
                param.Add("contact_uid", player.uid);
                NetApi.inst.Enqueue("Player:blockOrUnblockContacts", param, null);
            }
        }
    }

    public void RemoveUser(PlayerInfo player)
    {
        // The request is sent only when the player was in at least one local list; blockedBy is
        // never changed here.
        bool onServer = false;
        if (player != null && player.uid != -1)
        {
            if (friends.ContainsKey(player.uid))
            {
                friends.Remove(player.uid);
                onServer = true;
            }
            if (inviteds.ContainsKey(player.uid))
            {
                inviteds.Remove(player.uid);
                onServer = true;
            }
            if (blockeds.ContainsKey(player.uid))
            {
                blockeds.Remove(player.uid);
                onServer = true;
            }
            if (onServer)
            {
                Hashtable param = new Hashtable();
                param.Add("uid", PlayerData.inst.hostPlayer.uid);
                param.Add("contacts_uid", player.uid);
                NetApi.inst.Enqueue("Player:removeContacts", param, null);
            }
        }
    }

    public bool AddCurrents(PlayerInfo player)
    {
        // An existing entry is moved to the front instead of duplicated: currents [7, 3, 9] plus
        // player 3 becomes [3, 7, 9]. The method returns true in every case.
        for (int i = 0, count = currents.Count; i < count; ++i)
        {
            if (currents[i].uid == player.uid)
            {
                currents.RemoveAt(i);
                break;
            }
        }
            
        currents.Insert(0, player);
        return true;
    }

    public void SaveCurrents()
    {
        string currentUids = string.Empty;
        // save current contacts
        for (int i = 0, count = currents.Count; i < count; ++i)
        {
            // Builds a comma-terminated list such as "7,3,9," and stores each encoded player under
            // its own key, the prefix followed by the uid.
            currentUids = currentUids + currents[i].uid + ",";
            PlayerPrefs.SetString(string.Format("{0}{1}", LocalPreferenceConst.contact_currents_user_pre, currents[i].uid), currents[i].encode());
        }
        PlayerPrefs.SetString(LocalPreferenceConst.contact_currents_uid_list, currentUids);
        PlayerPrefs.Save();
    }

    public void LoadCurrents()
    {
        string currentUids = PlayerPrefs.GetString(LocalPreferenceConst.contact_currents_uid_list);
        if (currentUids != null)
        {
            // RemoveEmptyEntries drops the empty piece after the trailing comma, so "7,3,9," gives
            // three uids in saved order.
            string[] uids = currentUids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for(int i = 0, len = uids.Length; i < len; ++i)
            {
                string encodedPlayer = PlayerPrefs.GetString(string.Format("{0}{1}", LocalPreferenceConst.contact_currents_user_pre, uids[i]));
                if (encodedPlayer == null)
                    continue;
                PlayerInfo player = new PlayerInfo();
                player.decodeFromString(encodedPlayer);
                currents.Add(player);
            }
        }
    }
}
