/// <summary>
/// What a skill effect shows: the animation that the caster plays, the effect on the caster and
/// the one at the target (prefab paths), each with the id of the animation event it belongs to,
/// whether the caster's effect turns to the target, and how long the effects last in seconds
/// (negative: until stopped).
/// </summary>
public class SkillEffectData
{
	public string animation;
	public string sourceVfx;
	public int sourceEventId;
	public string targetVfx;
	public int targetEventId;
	public bool faceTarget;
	public float time;
}
