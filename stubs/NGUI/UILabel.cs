// Stand-in for NGUI's UILabel: a text widget; the text (with its [rrggbb]...[-] colour tags) is only stored.
public class UILabel : UIWidget
{
	string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }
}
