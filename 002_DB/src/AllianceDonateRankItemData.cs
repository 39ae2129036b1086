/// <summary>
/// Holds one alliance member's row in a donation ranking and fills it from a Hashtable keyed by the
/// Params strings. Decode reads the identity fields first. It then takes donation, experience and
/// honor from the first period whose donation key is present, checking day, then week, then
/// history. A period stops the later ones only through its donation key, so when that key is
/// missing, that period's experience and honor can be overwritten by the next period's values.
/// </summary>
public class AllianceDonateRankItemData
{
    public struct Params
    {
        public const string UID = "uid";
        public const string PLAYER_NAME = "name";
        public const string RANK = "rank";

        public const string DAY_DONATION = "day_donation";
        public const string DAY_XP = "day_alliance_exp";
        public const string DAY_HONOR = "day_honor";

        public const string PORTRAIT = "portrait";

        public const string WEEK_DONATION = "week_donation";
        public const string WEEK_XP = "week_alliance_exp";
        public const string WEEK_HONOR = "week_honor";

        public const string HISTORY_DONATION = "history_donation";
        public const string HISTORY_XP = "history_alliance_exp";
        public const string HISTORY_HONOR = "history_honor";
    }

    public long uid{ get ; set ;}
    public string Image{ get ; set ;}
    public string Name{ get ; set ;}
    public int Honor{ get ; set ;}
    public int Donation{ get ; set ;}
    public int Portrait{ get ; set; }
    public int Alliance_EXP{ get ; set ;}
    public int Rank{ get ; set ;}
    public void Decode(object orgData)
    {
        // Null or non-Hashtable input leaves every property unchanged.
        System.Collections.Hashtable inData = orgData as System.Collections.Hashtable;
        if (inData == null)
        {
            return;
        }

        // Set only when a period's donation key is found. It marks that period as the source for
        // Donation, Alliance_EXP and Honor.
        bool done = false;

        if (inData.ContainsKey(Params.UID))
        {
            var obj = inData [Params.UID];
            // Every numeric field is parsed from ToString(), so a value that is not numeric throws
            // a FormatException and leaves the later properties unset.
            uid = long.Parse(obj.ToString ());
        }
        if(inData.ContainsKey(Params.PLAYER_NAME)){
            var obj = inData [Params.PLAYER_NAME];
            Name = obj.ToString ();
        }
        if (inData.ContainsKey(Params.RANK))
        {
            var obj = inData [Params.RANK];
            Rank = int.Parse(obj.ToString ());
        }
        if(inData.ContainsKey(Params.PORTRAIT)){
            var obj = inData [Params.PORTRAIT];
            Portrait = int.Parse (obj.ToString ());
        }
        if (inData.ContainsKey(Params.DAY_DONATION))
        {
            var obj = inData [Params.DAY_DONATION];
            // Example: with day_donation = 5 and week_donation = 40, Donation ends as 5 and the
            // week group is never read.
            Donation = int.Parse (obj.ToString ());
            done = true;
        }
        if (inData.ContainsKey(Params.DAY_XP))
        {
            var obj = inData [Params.DAY_XP];
            Alliance_EXP = int.Parse (obj.ToString ());
        }
        if (inData.ContainsKey(Params.DAY_HONOR))
        {
            var obj = inData [Params.DAY_HONOR];
            Honor = int.Parse (obj.ToString ());
        }

        // The day figures win, so week and history keys are ignored.
        if (done)
            return;

        if (inData.ContainsKey(Params.WEEK_DONATION))
        {
            var obj = inData [Params.WEEK_DONATION];
            Donation = int.Parse (obj.ToString ());
            done = true;
        }
        if (inData.ContainsKey(Params.WEEK_XP))
        {
            var obj = inData [Params.WEEK_XP];
            Alliance_EXP = int.Parse (obj.ToString ());
        }
        if (inData.ContainsKey(Params.WEEK_HONOR))
        {
            var obj = inData [Params.WEEK_HONOR];
            Honor = int.Parse (obj.ToString ());
        }

        if (done)
            return;

        // Reached only when neither day_donation nor week_donation is present.
        if (inData.ContainsKey(Params.HISTORY_DONATION))
        {
            var obj = inData [Params.HISTORY_DONATION];
            Donation = int.Parse (obj.ToString ());
        }
        if (inData.ContainsKey(Params.HISTORY_XP))
        {
            var obj = inData [Params.HISTORY_XP];
            Alliance_EXP = int.Parse (obj.ToString ());
        }
        if (inData.ContainsKey(Params.HISTORY_HONOR))
        {
            var obj = inData [Params.HISTORY_HONOR];
            Honor = int.Parse (obj.ToString ());
        }
    }
}
