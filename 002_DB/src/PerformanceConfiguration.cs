using UnityEngine;

/// <summary>
/// The device's performance tier, from its memory: a device under LowMemoryMB gets the simple
/// shaders and no city environment (animations and effects) by default.
/// </summary>
public class PerformanceConfiguration
{
	private const int LowMemoryMB = 1024;
	private const int HighShaderLOD = 600;
	private const int LowShaderLOD = 200;

	private static PerformanceConfiguration _instance;

	private bool _isLowEnd;

	public static PerformanceConfiguration Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new PerformanceConfiguration();
			}
			return _instance;
		}
	}

	public void Initialize()
	{
		_isLowEnd = SystemInfo.systemMemorySize < LowMemoryMB;
	}

	public int ShaderLOD
	{
		get
		{
			return _isLowEnd ? LowShaderLOD : HighShaderLOD;
		}
	}

	public bool IsEnvironmentOn
	{
		get
		{
			return !_isLowEnd;
		}
	}
}
