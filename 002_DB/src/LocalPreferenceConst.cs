/// <summary>
/// PlayerPrefs keys for the recent-contact list and per-player entries.
/// </summary>
public class LocalPreferenceConst {
    public const string contact_currents_uid_list = "contact_list";
    public const string contact_currents_user_pre = "contact_current_";
}
