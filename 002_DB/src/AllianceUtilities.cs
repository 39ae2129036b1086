/*
 * Static rules for alliance member actions and rank display, all driven by integer titles.
 * Blocking, inviting and handling applications need a target with title 0, while the other actions
 * need a non-zero target title. Every pairwise check refuses acting on yourself. CalculateMembers
 * counts active members per title, in total and online.
 */
using DB;

public static class AllianceUtilities
{
    public static bool CanBlock(long yourUid, int yourTitle, long targetUid, int targetTitle)
    {
        if (yourUid == targetUid) return false;
        if (targetTitle != 0) return false;
        return (yourTitle == 6 || yourTitle == 4);
    }

    public static bool CanInvite(long yourUid, int yourTitle, long targetUid, int targetTitle)
    {
        if (yourUid == targetUid) return false;
        if (targetTitle != 0) return false;
        return (yourTitle == 6 || yourTitle == 4);
    }

    /// <summary>
    /// Title 6 may promote any target below 4. Other titles need a lead of at least two: for
    /// example, 4 may promote 2 but not 3.
    /// </summary>
    public static bool CanPromote(long yourUid, int yourTitle, long targetUid, int targetTitle)
    {
        if (yourUid == targetUid) return false;
        if (targetTitle == 0) return false;
        if (yourTitle == 6) return targetTitle < 4;
        return yourTitle - targetTitle >= 2;
    }

    /// <summary>
    /// Title 1 is never demoted. Title 6 may demote any other ranked target. Otherwise you need
    /// title 3 or higher and a title above the target's, so 3 may demote 2 and a 2 can demote no
    /// one.
    /// </summary>
    public static bool CanDemote(long yourUid, int yourTitle, long targetUid, int targetTitle)
    {
        if (yourUid == targetUid) return false;
        if (targetTitle == 0) return false;
        if (targetTitle == 1) return false;
        if (yourTitle == 6) return true;
        return yourTitle - targetTitle >= 1 && yourTitle >= 3;
    }

    /// <summary>
    /// Equal titles cannot kick each other. Title 6 kicks any ranked target, and title 4 kicks any
    /// ranked title except 4 and 6.
    /// </summary>
    public static bool CanKick(long yourUid, int yourTitle, long targetUid, int targetTitle)
    {
        if (yourUid == targetUid) return false;
        if (yourTitle == targetTitle) return false;
        if (targetTitle == 0) return false;
        if (yourTitle == 6) return true;
        return (yourTitle == 4 && targetTitle != 6);
    }

    public static bool CanTransfer(long yourUid, int yourTitle, long targetUid, int targetTitle)
    {
        if (yourUid == targetUid) return false;
        if (targetTitle == 0) return false;
        return (yourTitle == 6);
    }

    public static bool CanInviteTeleport(long yourUid, int yourTitle, long targetUid, int targetTitle)
    {
        if (yourUid == targetUid) return false;
        if (targetTitle == 0) return false;
        return (yourTitle == 6 || yourTitle == 3 || yourTitle == 4);
    }

    public static bool CanHandleApplication(int yourTitle, int targetTitle)
    {
        if (targetTitle != 0) return false;
        return (yourTitle == 6 || yourTitle == 4);
    }

    public const string CROWN_PATH = "Texture/LeaderboardIcons/";
    /// <summary>
    /// Titles 5 and 6 share the same icon; 0 and unknown titles get no icon.
    /// </summary>
    public static string GetTitleIconPath(int title)
    {
        switch (title)
        {
            case 0:
                return string.Empty;
            case 1:
                return "icon_rank_vassal";
            case 2:
                return "icon_rank_knight";
            case 3:
                return "icon_rank_baron";
            case 4:
                return "icon_rank_duke";
            case 5:
            case 6:
                return "icon_rank_high_lord";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Title 6 maps to the r5 crown, and title 5 gets no crown.
    /// </summary>
    public static string GetCrownIconPath(int title)
    {
        switch (title)
        {
            case 1:
                return "Texture/LeaderboardIcons/member_crown_r1";
            case 2:
                return "Texture/LeaderboardIcons/member_crown_r2";
            case 3:
                return "Texture/LeaderboardIcons/member_crown_r3";
            case 4:
                return "Texture/LeaderboardIcons/member_crown_r4";
            case 6:
                return "Texture/LeaderboardIcons/member_crown_r5";
            default:
                return string.Empty;
        }
    }

    public const float ONLINE_UPDATE_DURATION = 5f;
    public static void CalculateMembers(AllianceData alliance, 
        out int totalDukes, out int totalBarons, out int totalKnights, out int totalVassals, out int totalMembers,
        out int onlineDukes, out int onlineBarons, out int onlineKnights, out int onlineVassals, out int onlineMembers)
    {
        totalDukes = 0;
        totalBarons = 0;
        totalKnights = 0;
        totalVassals = 0;
        totalMembers = 0;

        onlineDukes = 0;
        onlineBarons = 0;
        onlineKnights = 0;
        onlineVassals = 0;
        onlineMembers = 0;


        // Only members with status 0 are counted. Titles 5 and 6 add to totalMembers and
        // onlineMembers but to no per-title count. Each counted uid needs an entry in DB_User,
        // since its online flag is read directly.
        foreach (var member in alliance.members.datas.Values)
        {
            if (member.status == 0)
            {
                var user = DBManager.inst.DB_User.Get(member.uid);
                switch (member.title)
                {
                    case 4: totalDukes++; if (user.online) onlineDukes++; break;
                    case 3: totalBarons++; if (user.online) onlineBarons++; break;
                    case 2: totalKnights++; if (user.online) onlineKnights++; break;
                    case 1: totalVassals++; if (user.online) onlineVassals++; break;
                }
                totalMembers++;
                if (user.online) onlineMembers++;
            }
        }
    }

}
