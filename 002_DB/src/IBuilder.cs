using System;

/// <summary>
/// Fills one widget with an image loaded by path (see BuilderFactory and BaseBuilder).
/// </summary>
public interface IBuilder
{
	/// <summary>
	/// Called with whether the image arrived, once the load has finished.
	/// </summary>
	Action<bool> OnCompleteHandler
	{
		get;
		set;
	}

	/// <summary>
	/// Whether the widget shows the missing-image placeholder while the image loads.
	/// </summary>
	bool needTempIcon
	{
		get;
		set;
	}

	void Build(string path);

	/// <summary>
	/// Lets go of the image and the widget.
	/// </summary>
	void Release();
}
