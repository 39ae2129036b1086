using UnityEngine;

/// <summary>
/// Shows a troop: its animated puppet when the unit has an animation prefab, otherwise its picture.
/// A locked troop is shown greyed. Release takes down what Build made, so a render is rebuilt by
/// Release and then Build.
/// </summary>
public class Puppet2DRender : MonoBehaviour
{
	public UITexture imageTexture;

	GameObject _puppet;

	public void Build(string imagePath, string animPath, bool isLocked)
	{
		if (!string.IsNullOrEmpty(animPath))
		{
			GameObject prefab = AssetManager.Instance.HandyLoad(animPath, null) as GameObject;
			if (prefab != null)
			{
				_puppet = Utils.DuplicateGOB(prefab, transform);
			}
		}
		NGUITools.SetActive(imageTexture.gameObject, _puppet == null);
		if (_puppet == null)
		{
			BuilderFactory.Instance.HandyBuild(imageTexture, imagePath, null, true);
		}

		if (isLocked)
		{
			GreyUtility.Grey(gameObject);
		}
		else
		{
			GreyUtility.Normal(gameObject);
		}
	}

	public void Release()
	{
		BuilderFactory.Instance.Release(imageTexture);
		if (_puppet != null)
		{
			Destroy(_puppet);
			_puppet = null;
		}
	}
}
