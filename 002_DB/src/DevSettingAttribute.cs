using System;

/// <summary>
/// Marks a static field as a developer setting, by its name (a path such as "Chat/RTM disable") and
/// group.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class DevSettingAttribute : Attribute
{
	public DevSettingAttribute(string name)
	{
	}

	public DevSettingAttribute(string name, string group, string description)
	{
	}
}
