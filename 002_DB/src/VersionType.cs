/// <summary>
/// What a version in the version list belongs to.
/// </summary>
public enum VersionType
{
	Bundle,
}
