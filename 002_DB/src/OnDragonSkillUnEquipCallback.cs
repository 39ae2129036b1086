/// <summary>
/// Called when the player takes off the dragon skill with this id (a DragonSkillMain internal id).
/// </summary>
public delegate void OnDragonSkillUnEquipCallback(int skillId);
