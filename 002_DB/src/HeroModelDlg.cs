/*
 * Spawns the 3D hero model under a spin pivot on the UI3D layer and refreshes it whenever it is
 * enabled.
 */
using DB;
using UnityEngine;

public class HeroModelDlg : MonoBehaviour
{
	public GameObject heroOrg;
	public Transform heroSpin;
	private HeroEquipments _heroEquipments;
	private bool _refreshed;

	public bool Refreshed
	{
		// Setting false calls Refresh at once; setting true only stores the flag.
		set
		{
			_refreshed = value;
			if (!_refreshed)
			{
				Refresh();
			}
		}
	}

	/// <summary>
	/// HeroDlg2.Init calls this to create the model, and each call spawns another copy under
	/// heroSpin.
	/// </summary>
	public void Init()
	{
		if (heroOrg != null)
		{
			GameObject spawnedHero = GameObject.Instantiate(heroOrg) as GameObject;
			if (spawnedHero != null)
			{
				spawnedHero.transform.parent = heroSpin;
				spawnedHero.transform.localScale = Vector3.one;
				spawnedHero.transform.localPosition = Vector3.zero;
				spawnedHero.transform.localRotation = Quaternion.identity;
				spawnedHero.layer = LayerMask.NameToLayer("UI3D");
				NGUITools.SetChildLayer(spawnedHero.transform, spawnedHero.layer);
				_heroEquipments = spawnedHero.GetComponent<HeroEquipments>();
			}
		}
	}

	private void OnEnable()
	{
		Refresh();
	}

	private void Refresh()
	{
	}
}
