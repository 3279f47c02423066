// Stand-in for the Bonjour (DNS-SD) plug-in: publishes and finds services on this machine only.
// A published service is a file "<type>.<name>" in <temp>/bonjour-standin holding the host and the
// server's real port, so peers in this process and in other processes of this machine see it. A lookup
// is polled every frame by the network runner (see stubs/UnityEngine/Network.cs) and reports services
// as they come and go. Each call acts for Network.localPeer, and the answers go as messages to that
// peer's objects: OnBrowsingStarted(bool), OnServiceFound(name), OnServiceLost(name),
// OnServicePublished(bool), OnConnectToResolvedService() (after setting BonjourBrowser's address and
// port) or OnResolvingFailed().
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
	static readonly Dictionary<int, Lookup> s_lookups = new Dictionary<int, Lookup>();
	static readonly Dictionary<int, List<string>> s_published = new Dictionary<int, List<string>>();

	public static void StartLookup(string type, string domain)
	{
		int peer = Network.localPeer;
		s_lookups[peer] = new Lookup { type = type };
		Network.Post(() => Network.Deliver(peer, "OnBrowsingStarted", true));
	}

	public static void PublishService(string type, string name)
	{
		int peer = Network.localPeer;
		int port = Network.serverPort;
		if (port == 0)
		{
			Network.Post(() => Network.Deliver(peer, "OnServicePublished", false));
			return;
		}
		Directory.CreateDirectory(s_folder);
		string file = Path.Combine(s_folder, type + "." + name);
		File.WriteAllText(file, "127.0.0.1 " + port);
		if (!s_published.ContainsKey(peer))
		{
			s_published[peer] = new List<string>();
		}
		s_published[peer].Add(file);
		Network.Post(() => Network.Deliver(peer, "OnServicePublished", true));
	}

	public static void ConnectToService(string name)
	{
		int peer = Network.localPeer;
		Lookup lookup;
		string file = s_lookups.TryGetValue(peer, out lookup) ? Path.Combine(s_folder, lookup.type + "." + name) : null;
		string[] entry = file != null && File.Exists(file) ? File.ReadAllText(file).Split(' ') : null;
		if (entry == null)
		{
			Network.Post(() => Network.Deliver(peer, "OnResolvingFailed", null));
			return;
		}
		Network.Post(() =>
		{
			BonjourBrowser.serviceIPs = entry[0];
			BonjourBrowser.servicePort = int.Parse(entry[1]);
			Network.Deliver(peer, "OnConnectToResolvedService", null);
		});
	}

	// Stops the current peer's lookup and withdraws the services it published.
	public static void ShutDown()
	{
		int peer = Network.localPeer;
		s_lookups.Remove(peer);
		List<string> files;
		if (s_published.TryGetValue(peer, out files))
		{
			files.ForEach(File.Delete);
			s_published.Remove(peer);
		}
	}

	internal static void ShutDownAll()
	{
		foreach (List<string> files in s_published.Values)
		{
			files.ForEach(File.Delete);
		}
		s_published.Clear();
		s_lookups.Clear();
	}

	// Called by the network runner every frame: reports services that appeared or went away.
	internal static void Poll()
	{
		foreach (KeyValuePair<int, Lookup> pair in s_lookups)
		{
			int peer = pair.Key;
			Lookup lookup = pair.Value;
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
					Network.Post(() => Report(peer, lookup, "OnServiceFound", name));
				}
			}
			foreach (string name in lookup.seen)
			{
				if (!now.Contains(name))
				{
					Network.Post(() => Report(peer, lookup, "OnServiceLost", name));
				}
			}
			lookup.seen = now;
		}
	}

	// Only while that lookup is still running.
	static void Report(int peer, Lookup lookup, string message, string name)
	{
		Lookup current;
		if (s_lookups.TryGetValue(peer, out current) && current == lookup)
		{
			Network.Deliver(peer, message, name);
		}
	}
}
