using System;

/// <summary>
/// Marks a config row's field with the table column that fills it ([Config(Name = "…")]). On a
/// class it only names the table. CustomParse columns hold a nested value: CustomType names an
/// ICustomParse class that reads it, or ParseFuncKey names a function added to ConfigParse.
/// IsArrayList columns hold a list, sorted when NeedValueSort is set.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
public class ConfigAttribute : Attribute
{
	public string Name;

	public bool CustomParse;

	public Type CustomType;

	public string ParseFuncKey;

	public bool IsArrayList;

	public bool NeedValueSort;
}
