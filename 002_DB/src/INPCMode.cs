/// <summary>
/// How a tutorial character speaks (talking, or giving information); it takes the step's text,
/// or null.
/// </summary>
public interface INPCMode
{
	void SeedData(object param);
}
