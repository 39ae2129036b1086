// Stand-in for NGUI's UILabel: keeps its text and font settings in serialized fields; its printed size
// is what NGUIText measures (nothing is drawn).
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField]
	string mText = "";
	[SerializeField]
	int mFontSize = 16;
	[SerializeField]
	NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = Mathf.Clamp(value, 0, 256); }
	}

	public NGUIText.Alignment alignment
	{
		get { return mAlignment; }
		set { mAlignment = value; }
	}

	/// <summary>The size of the text as printed, wrapped at the label's width.</summary>
	public Vector2 printedSize
	{
		get { return NGUIText.CalculatePrintedSize(mText, mFontSize, mWidth); }
	}
}
