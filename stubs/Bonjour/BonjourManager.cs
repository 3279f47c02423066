// Stand-in for the Bonjour (DNS-SD) plug-in: publishes and finds services on this machine only.
// A published service is a file "<type>.<name>" in <temp>/bonjour-standin holding the host and the
// server's real port, so other processes of this machine see it. The lookup is polled every frame by
// the network runner (see stubs/UnityEngine/Network.cs) and reports services as they come and go. The
// answers go as messages to every active object: OnBrowsingStarted(bool), OnServiceFound(name),
// OnServiceLost(name), OnServicePublished(bool), OnConnectToResolvedService() (after setting
// BonjourBrowser's address and port) or OnResolvingFailed().
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class BonjourManager
{
	class Lookup
	{
		public string type;
		public List<string> seen = new List<string>();
	}

	static readonly string s_folder = Path.Combine(Path.GetTempPath(), "bonjour-standin");
	static Lookup s_lookup;
	static readonly List<string> s_published = new List<string>();

	public static void StartLookup(string type, string domain)
	{
		s_lookup = new Lookup { type = type };
		Network.Post(() => EngineLoop.SendToAll("OnBrowsingStarted", true));
	}

	public static void PublishService(string type, string name)
	{
		int port = Network.serverPort;
		if (port == 0)
		{
			Network.Post(() => EngineLoop.SendToAll("OnServicePublished", false));
			return;
		}
		Directory.CreateDirectory(s_folder);
		string file = Path.Combine(s_folder, type + "." + name);
		File.WriteAllText(file, "127.0.0.1 " + port);
		s_published.Add(file);
		Network.Post(() => EngineLoop.SendToAll("OnServicePublished", true));
	}

	public static void ConnectToService(string name)
	{
		string file = s_lookup != null ? Path.Combine(s_folder, s_lookup.type + "." + name) : null;
		string[] entry = file != null && File.Exists(file) ? File.ReadAllText(file).Split(' ') : null;
		if (entry == null)
		{
			Network.Post(() => EngineLoop.SendToAll("OnResolvingFailed"));
			return;
		}
		Network.Post(() =>
		{
			BonjourBrowser.serviceIPs = entry[0];
			BonjourBrowser.servicePort = int.Parse(entry[1]);
			EngineLoop.SendToAll("OnConnectToResolvedService");
		});
	}

	// Stops the lookup and withdraws the services this process published.
	public static void ShutDown()
	{
		s_lookup = null;
		s_published.ForEach(File.Delete);
		s_published.Clear();
	}

	// Called by the network runner every frame: reports services that appeared or went away.
	internal static void Poll()
	{
		Lookup lookup = s_lookup;
		if (lookup == null)
		{
			return;
		}
		List<string> now = new List<string>();
		string prefix = lookup.type + ".";
		if (Directory.Exists(s_folder))
		{
			foreach (string file in Directory.GetFiles(s_folder))
			{
				string fileName = Path.GetFileName(file);
				if (fileName.StartsWith(prefix))
				{
					now.Add(fileName.Substring(prefix.Length));
				}
			}
		}
		foreach (string name in now)
		{
			if (!lookup.seen.Contains(name))
			{
				Network.Post(() => Report(lookup, "OnServiceFound", name));
			}
		}
		foreach (string name in lookup.seen)
		{
			if (!now.Contains(name))
			{
				Network.Post(() => Report(lookup, "OnServiceLost", name));
			}
		}
		lookup.seen = now;
	}

	// Only while that lookup is still running.
	static void Report(Lookup lookup, string message, string name)
	{
		if (s_lookup == lookup)
		{
			EngineLoop.SendToAll(message, name);
		}
	}
}
