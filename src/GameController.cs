// The bugs that Base.CheckForBug can flag; none are defined.
public class GameController
{
	public enum BugFlags
	{
		None = -1,
		Num = 0,
	}
}
