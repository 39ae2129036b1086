/*
 * One contact row: setting Player also updates the name label, and a click reports that name to
 * onClick.
 */
using System;
using UI;
using UnityEngine;

public class MailContactItem : MonoBehaviour
{
    public UILabel _name;
    public UISprite allianceShield;
    private string _player;
    private bool _alliance;

    public Action<string> onClick;

    public string Player
    {
        get
        {
            return _player;
        }
        set
        {
            _player = value;
            _name.text = _player;
        }
    }

    public bool Alliance
    {
        get
        {
            return _alliance;
        }
        set
        {
            _alliance = value;
            // The shield is toggled only when a shield sprite is assigned.
            if (allianceShield != null)
                allianceShield.gameObject.SetActive(value);
        }
    }

    public void OnClickItem()
    {
        // Nothing happens when onClick has no subscriber.
        if (onClick != null)
            onClick(Player);
    }
};
