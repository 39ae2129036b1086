using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One level of an alliance research: its tier (TierIndex, and TierId the tier row's internal id), the resource that donations to it take, the experience that fills it and its benefits.
/// </summary>
public class AllianceTechInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "tier")]
	public int TierId;

	[Config(Name = "tier_index")]
	public int TierIndex;

	[Config(Name = "research_type")]
	public string ResearchType;

	[Config(Name = "index")]
	public int Index;

	[Config(Name = "level")]
	public int Level;

	[Config(Name = "loc_name_id")]
	public string Name_LOC_ID;

	[Config(Name = "loc_description_id")]
	public string Description_LOC_ID;

	[Config(Name = "image")]
	public string Image;

	[Config(Name = "total_exp")]
	public int TotalExp;

	[Config(Name = "exp_1")]
	public int Exp1;

	[Config(Name = "exp_2")]
	public int Exp2;

	[Config(Name = "exp_3")]
	public int Exp3;

	[Config(Name = "exp_4")]
	public int Exp4;

	[Config(Name = "exp_5")]
	public int Exp5;

	[Config(Name = "init_resources")]
	public string InitResources;

	[Config(Name = "Benefits", CustomParse = true, CustomType = typeof(Benefits))]
	public Benefits Benefits;

	public string LocName
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(Name_LOC_ID);
		}
	}

	public string LocDescription
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(Description_LOC_ID);
		}
	}

	public string ImagePath
	{
		get
		{
			return "Texture/AllianceTech/" + Image;
		}
	}
}
