/// <summary>
/// Which of the barracks dialog's two displays shows; ChangeDisplayState flips between them.
/// </summary>
public enum BarracksDisplayState
{
	ZERO,
	ONE,
}
