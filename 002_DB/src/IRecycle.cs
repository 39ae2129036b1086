/// <summary>
/// A component of a view that PrefabManager pools. OnInitialize runs each time the view is spawned,
/// OnFinalize each time it goes back to the pool, so a reused view can reset what its last use
/// changed.
/// </summary>
public interface IRecycle
{
	void OnInitialize();

	void OnFinalize();
}
