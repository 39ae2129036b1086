using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A calculation applying benefits to a base value: param1 lists the percent benefits, param2 the flat ones; type "divide" divides by the percent boost (times, costs) instead of multiplying.
/// </summary>
public class BenefitCalcInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "type")]
	public string type;

	[Config(Name = "param1")]
	public string[] param1;

	[Config(Name = "param2")]
	public string[] param2;

	[Config(Name = "value")]
	public double value;
}
