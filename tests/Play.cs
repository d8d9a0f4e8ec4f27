/*
 * Base for tests that each start the game host on a fresh temporary PlayerPrefs file, capture
 * console output for later searching, and drive the game with text commands. The default HTTP
 * proxy points at a loopback port with no listener.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game from the example host on its own PlayerPrefs file; the internet check goes to a closed local port.</summary>
public abstract class Play : System.IDisposable {
	protected readonly string prefs = Path.GetTempFileName();
	protected readonly StringWriter log = new StringWriter();

	protected Play() {
		// The port is released before it is used, so proxied requests find nothing there.
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + FreePort());
		System.Console.SetOut(log);
		Host.Start(prefs);
	}

	public void Dispose() => File.Delete(prefs);

	protected static int FreePort() {
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	/// <summary>
	/// Output lines from every command are joined in command order.
	/// </summary>
	protected List<string> Do(params string[] commands) => commands.SelectMany(Host.Run).ToList();
	protected static GameObject Find(string name) => Host.Find(name);
	protected static T Get<T>(string name) where T : Component => Host.Find(name).GetComponent<T>();
	protected static int Pref(string key) => PlayerPrefs.GetInt(key);
}
