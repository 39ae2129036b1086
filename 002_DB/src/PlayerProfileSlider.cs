/// <summary>
/// Serializable pairing of a slider with the label describing it.
/// </summary>
[System.Serializable]
public class PlayerProfileSlider 
{
	public UISlider slider;
	public UILabel contextLable;
}
