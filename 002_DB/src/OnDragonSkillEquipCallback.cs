/// <summary>
/// Called when the player equips the dragon skill with this id (a DragonSkillMain internal id).
/// </summary>
public delegate void OnDragonSkillEquipCallback(int skillId);
