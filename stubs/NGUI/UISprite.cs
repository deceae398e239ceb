// Stand-in for NGUI's UIBasicSprite and UISprite: a sprite widget from an atlas, kept as its sprite name and fill amount.
public abstract class UIBasicSprite : UIWidget
{
	float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = value < 0f ? 0f : (value > 1f ? 1f : value); }
	}
}

public class UISprite : UIBasicSprite
{
	string mSpriteName;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}
