/// <summary>
/// Which hero model a preview loads: Male loads hero_male, Female loads hero_female.
/// </summary>
public enum HeroGender
{
	Male,
	Female
}
