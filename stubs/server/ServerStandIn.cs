// Stand-in for the game's web API: an HTTP server on 127.0.0.1 that answers the requests the game
// sends. `GET api/teacher/{CODE}` is 200 for the teacher codes it was started with, else 404.
// Other files add routes by implementing AddRoutes and calling Map.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public partial class ServerStandIn : IDisposable
{
	// Answers a request; the string is the path after the route's prefix.
	public delegate void Handler(HttpListenerContext context, string rest);

	readonly HttpListener m_listener = new HttpListener();
	readonly List<Tuple<string, string, Handler>> m_routes = new List<Tuple<string, string, Handler>>();
	readonly HashSet<string> m_teacherCodes;

	public int Port { get; private set; }

	// Port 0 takes a free one.
	public static ServerStandIn Start(int port, string[] teacherCodes)
	{
		if (port == 0)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		return new ServerStandIn(port, teacherCodes);
	}

	ServerStandIn(int port, string[] teacherCodes)
	{
		Port = port;
		m_teacherCodes = new HashSet<string>(teacherCodes, StringComparer.OrdinalIgnoreCase);
		Map("GET", "/api/teacher/", Teacher);
		AddRoutes();
		m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		m_listener.Start();
		Task.Run(Serve);
	}

	partial void AddRoutes();

	public void Map(string method, string pathPrefix, Handler handler)
	{
		m_routes.Add(Tuple.Create(method, pathPrefix, handler));
	}

	async Task Serve()
	{
		while (m_listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = await m_listener.GetContextAsync();
			}
			catch (Exception)
			{
				return;
			}
			string path = context.Request.Url.AbsolutePath;
			Tuple<string, string, Handler> route = m_routes.Find(r => r.Item1 == context.Request.HttpMethod && path.StartsWith(r.Item2));
			try
			{
				if (route == null)
					Reply(context, 404);
				else
					route.Item3(context, path.Substring(route.Item2.Length));
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
				Reply(context, 500);
			}
		}
	}

	void Teacher(HttpListenerContext context, string code)
	{
		Reply(context, m_teacherCodes.Contains(code) ? 200 : 404);
	}

	// The status also goes in the body as {"status":"200"}, for clients that see no status line.
	public static void Reply(HttpListenerContext context, int status)
	{
		byte[] body = Encoding.UTF8.GetBytes("{\"status\":\"" + status + "\"}");
		context.Response.StatusCode = status;
		context.Response.ContentType = "application/json";
		context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}

	public void Dispose()
	{
		m_listener.Close();
	}
}
