// Stand-in for NGUI's UILabel: holds text state, draws nothing.
public class UILabel : UIWidget
{
	public string text = "";
}
