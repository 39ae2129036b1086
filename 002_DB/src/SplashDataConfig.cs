/// <summary>
/// The loading screen's steps, in the order the Preloader runs them, and how far the bar stands when
/// each one is done.
/// </summary>
public static class SplashDataConfig
{
	public enum Phase
	{
		Manifest,
		BunldeInfoVersion,
		ConfigFiles,
		Login,
		PlayerData,
		LoadPreUI
	}

	/// <summary>
	/// The step that runs now (a Phase as a number); a restart sets it back to 0.
	/// </summary>
	public static int CurrentLoadStep;

	/// <summary>
	/// The bar's value once the phase is done: the steps share the bar evenly, the last one fills it.
	/// </summary>
	public static float GetValue(Phase phase)
	{
		return ((int)phase + 1) / (float)(Phase.LoadPreUI + 1);
	}
}
