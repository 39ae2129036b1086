/*
 * SpriteIndicator subtype whose UpdateUI override does nothing for any tile.
 */
using UnityEngine;

public class GVESpriteIndicator : SpriteIndicator {

    public GVESpriteIndicator() : base()
    {

    }

    public override void UpdateUI(TileData tile)
    {


    }

}
