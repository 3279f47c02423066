// Stand-in for the Bonjour plug-in's BonjourBrowser: the address and port of the service last
// resolved by BonjourManager.ConnectToService.
public static class BonjourBrowser
{
	public static string serviceIPs = string.Empty;
	public static int servicePort;
}
