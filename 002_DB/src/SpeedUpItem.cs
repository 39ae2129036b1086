/*
 * A selectable icon: a click marks it selected and passes its Item_Id to whoever assigned
 * OnSelectedDelegate.
 */
using System;
using UnityEngine;

public class SpeedUpItem : Icon
{
	public UISprite selectedImage;
	public Action<int> OnSelectedDelegate;
	private bool selected = false;

	public int Item_Id
	{
		get;
		set;
	}

    public void OnClickHandler()
    {
		Selected = true;
		if(OnSelectedDelegate != null)
			OnSelectedDelegate(Item_Id);
    }

	public bool Selected
	{
		get
		{
			return selected;
		}
		set
		{
			// The highlight sprite is switched only when the state actually changes.
			if(selected != value)
			{
				selected = value;
				NGUITools.SetActive(selectedImage.gameObject,selected);
			}		
		}
	}
}
