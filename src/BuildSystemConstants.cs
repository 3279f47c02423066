// Values the build fills in; an empty Flurry key leaves Flurry off.
public static class BuildSystemConstants
{
	public const string FlurryAPIKey = "";
}
