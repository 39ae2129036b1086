/// <summary>
/// The map tile that shows a monster. Its model may stand over the neighbouring tiles, so a tap on
/// it is taken for its own tile, found from its position.
/// </summary>
public class PVEMonsterTile : PVETile
{
}
