using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// A player's session: the example's scenes booted in a fresh engine, saving into a folder of its
/// own, with the console kept to read what the stand-ins wrote.
/// </summary>
public sealed class Play
{
	// A page on loopback that answers every request, for the connection check to succeed.
	static readonly int AnsweringPort = Answer();
	public readonly string Folder = Directory.CreateTempSubdirectory().FullName;
	readonly StringWriter Said = new StringWriter();

	/// <param name="Save">Game data written first by SharedObject, as an earlier session would.</param>
	public Play(GameData Save = null, bool Online = false, int Seed = 1)
	{
		Engine.Reset();
		UnityEngine.Random.InitState(Seed);
		Application.persistentDataPath = Folder;
		if (Save != null)
			new SharedObject { GameData = Save }.SaveGameData();
		// Port 9 on loopback answers nothing, so the check fails without leaving this machine.
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + (Online ? AnsweringPort : 9));
		System.Console.SetOut(Said);
		Host.Boot();
	}

	public string Output => Said.ToString();
	public GameData Data => Find<SharedObject>().GameData;
	public MenuController Menu => Find<MenuController>();
	public TrackManager Track => Find<TrackManager>();
	public BikeControl Bike => Find<BikeControl>();

	public GameData Saved
	{
		get
		{
			var Shared = new SharedObject();
			Shared.LoadGameData();
			return Shared.GameData;
		}
	}

	public static T Find<T>() where T : Component => Object.FindObjectOfType<T>();

	public void Do(params string[] Lines)
	{
		foreach (string Line in Lines)
			Host.Do(Line);
	}

	/// <summary>
	/// Runs frames until the condition holds, failing after the given game seconds.
	/// </summary>
	public void Until(System.Func<bool> Done, float Seconds = 120)
	{
		for (float Left = Seconds; !Done(); Left -= 0.1f)
		{
			Xunit.Assert.True(Left > 0, "still waiting after " + Seconds + " s");
			Host.Do("wait 0.1");
		}
	}

	public static T[] All<T>() where T : Component => Engine.SceneObjects.Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();

	/// <summary>
	/// The menu screen whose canvas is showing.
	/// </summary>
	public string Screen => new[] { Menu.LaunchCanvas, Menu.SettingsCanvas, Menu.GarageCanvas, Menu.ModeCanvas, Menu.FreeCashCanvas, Menu.WheelsCanvas, Menu.TimeTrialCanvas }.Single(c => c.gameObject.activeSelf).name;

	static int Answer()
	{
		var Listener = new TcpListener(IPAddress.Loopback, 0);
		Listener.Start();
		Task.Run(async () =>
		{
			while (true)
			{
				using TcpClient Client = await Listener.AcceptTcpClientAsync();
				NetworkStream Stream = Client.GetStream();
				await Stream.ReadAsync(new byte[8192]);
				await Stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
			}
		});
		return ((IPEndPoint)Listener.LocalEndpoint).Port;
	}
}
