using UnityEngine;

/// <summary>
/// The dragon's 3D model, shown in dialogs, in the dragon lair and on the kingdom map as a march
/// unit.
/// </summary>
public class DragonView : SpriteView
{
	private DragonViewData _data;
	private Vector3 _modelOffset = Vector3.zero;

	/// <summary>
	/// Loads the model of data. The same model already loaded is kept unless force is set;
	/// playIdle starts the idle animation once loaded.
	/// </summary>
	public void Load(DragonViewData data, bool force = false, bool playIdle = false)
	{
		bool same = _data != null && _model != null && _data.prefabPath == data.prefabPath;
		_data = data;
		if (!same || force)
		{
			LoadModel(data.prefabPath);
		}
		if (playIdle)
		{
			PlayAnimation("idle", 0f);
		}
	}

	/// <summary>
	/// Moves the model within the view's root, e.g. to lift it above the march's ground point.
	/// </summary>
	public void SetModelOffset(float x, float y, float z)
	{
		_modelOffset = new Vector3(x, y, z);
		if (_model != null)
		{
			_model.transform.localPosition = _modelOffset;
		}
	}

	/// <summary>
	/// Turns the dragon to face dir on the kingdom map, whose ground is the x/y plane.
	/// </summary>
	public void RotateInKingdom(Vector3 dir)
	{
		if (_root == null || (dir.x == 0f && dir.y == 0f))
		{
			return;
		}
		float angle = Mathf.Atan2(dir.x, dir.y) * Mathf.Rad2Deg;
		_root.transform.localRotation = Quaternion.Euler(0f, angle, 0f);
	}

	protected override void OnModelLoaded()
	{
		_model.transform.localPosition = _modelOffset;
	}
}
