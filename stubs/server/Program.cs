// Stand-in for the game's web API, started alone: `dotnet run --project stubs/server -- PORT CODE...`
// serves on 127.0.0.1:PORT (else the setting GAME_SERVER_PORT, else 5080) and knows the teacher
// codes given after the port.
using System;
using System.Linq;
using System.Threading;

public static class ServerMain
{
	public static void Main(string[] args)
	{
		string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "5080";
		using (ServerStandIn server = ServerStandIn.Start(int.Parse(port), args.Skip(1).ToArray()))
		{
			Console.WriteLine("Game server stand-in on http://127.0.0.1:" + server.Port);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
