/*
 * Groups the widgets of one unit attribute display, serializable so they can be assigned in the
 * inspector: four pip bars for health, attack, defense and speed, and icons and labels for attack,
 * defense, strength and weakness types.
 */
using UnityEngine;

[System.Serializable]
public class UnitAttribute
{
        public BarracksGridBar health;
        public BarracksGridBar attack;
        public BarracksGridBar defense;
        public BarracksGridBar speed;
        public UISprite attackTypeIcon;
        public UISprite defenceTypeIcon;
        public UISprite strongTypeIcon1;
        public UISprite strongTypeIcon2;
        public UISprite weakTypeIcon1;
        public UISprite weakTypeIcon2;
        public UILabel strongVSLabel;
        public UILabel weakVSLabel;
}
