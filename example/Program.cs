// The example that does the engine's part for the game: it loads the scenes, runs the frames at a fixed
// step and hands in the player's input, read as typed commands, one a line (README lists them).
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
	public const float Step = 0.02f;

	public static void Boot()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Scenes.Register();
		Engine.LoadScene("Preload");
		// SharedObject's Start keeps it across scenes before the menu comes.
		Engine.Frame(Step);
		Engine.LoadScene("MenuScene");
		Engine.Run(1, Step);
	}

	/// <summary>
	/// Carries out one command and runs a frame after it; false once the game has quit.
	/// </summary>
	public static bool Do(string Line)
	{
		string[] Words = Line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// The network answers while the player looks at the screen.
		while (WWW.Pending > 0)
			Thread.Sleep(10);
		switch (Words.FirstOrDefault())
		{
		case null:
			break;
		case "back":
			Engine.PressKey(KeyCode.Escape);
			break;
		case "tilt":
			Input.acceleration = new Vector3(float.Parse(Words[1]), float.Parse(Words[2]), float.Parse(Words[3]));
			break;
		case "answer":
			MNPopup.Answer(Enum.Parse<MNDialogResult>(Words[1]));
			break;
		case "wait":
			Engine.Run(float.Parse(Words[1]), Step);
			return !Engine.HasQuit;
		case "show":
			Show();
			return true;
		default:
			Call(Words);
			break;
		}
		Engine.Frame(Step);
		return !Engine.HasQuit;
	}

	// As a button or event trigger does: a public method of the scene's object of that script.
	static void Call(string[] Words)
	{
		string[] Name = Words[0].Split('.');
		MonoBehaviour Target = Engine.SceneObjects.SelectMany(g => g.GetComponents<MonoBehaviour>()).FirstOrDefault(b => b.GetType().Name == Name[0]);
		var Method = Target?.GetType().GetMethod(Name.Last());
		if (Method == null)
		{
			Console.WriteLine("Nothing in this scene answers " + Words[0]);
			return;
		}
		Method.Invoke(Target, Method.GetParameters().Select((p, i) => Convert.ChangeType(Words[i + 1], p.ParameterType)).ToArray());
	}

	// The screen: each active object with a text or an image.
	static void Show()
	{
		foreach (GameObject Item in Engine.SceneObjects.Where(g => g.activeInHierarchy))
		{
			Text Words = Item.GetComponent<Text>();
			Image Picture = Item.GetComponent<Image>();
			if (Words != null)
				Console.WriteLine(Item.name + ": " + Words.text);
			else if (Picture != null)
				Console.WriteLine(Item.name + ": [" + (Picture.overrideSprite ?? Picture.sprite).name + "]");
		}
	}
}

public static class Program
{
	public static void Main()
	{
		Host.Boot();
		string Line;
		while (!Engine.HasQuit && (Line = Console.ReadLine()) != null && Host.Do(Line))
		{
		}
	}
}
