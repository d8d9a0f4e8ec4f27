// Stand-in for the Unity player: builds level 0, runs the frame loop and turns lines of standard input into
// input. After each command it prints every active text that changed, as `object: text`.
using System;
using System.Collections.Generic;
using System.Linq;
using CnControls;
using UnityEngine;
using UnityEngine.UI;

public static class Host {
	static Dictionary<Component, string> shown = new Dictionary<Component, string>();

	/// <summary>Starts the game on a PlayerPrefs file, as launching the app does.</summary>
	public static void Start(string prefsFile) {
		Engine.Reset(prefsFile);
		shown.Clear();
		Scene.Register();
		Engine.Load(0);
	}

	public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name);

	/// <summary>Runs one command and returns the texts that changed.</summary>
	public static List<string> Run(string line) {
		// Splits into at most three words, keeping the rest of the line whole, so "click Button
		// OnPress 3" gives target "Button" and rest "OnPress 3".
		var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		string verb = words.FirstOrDefault(), target = words.ElementAtOrDefault(1), rest = words.ElementAtOrDefault(2);
		if (verb == "wait") {
			Engine.Run(float.Parse(target, System.Globalization.CultureInfo.InvariantCulture));
		} else {
			if (verb == "click") {
				string[] call = rest.Split(' ', 2);
				// The rest splits once into a message name and an optional argument, which
				// Argument converts before it is sent.
				GameObject.Find(target).SendMessage(call[0], call.Length > 1 ? Argument(call[1]) : null);
			} else if (verb == "type") {
				var field = Find(target);
				if (field.GetComponent<InputField>() is InputField input) input.text = rest ?? ""; else field.GetComponent<Text>().text = rest ?? "";
			} else if (verb == "show" || verb == "hide") {
				Find(target).SetActive(verb == "show");
			} else if (verb == "axis") {
				CnInputManager.axes["Horizontal"] = float.Parse(target, System.Globalization.CultureInfo.InvariantCulture);
				CnInputManager.axes["Vertical"] = float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture);
			} else if (verb == "key") {
				Engine.keys.Add(Enum.Parse<KeyCode>(target));
			} else {
				return new List<string> { "unknown command: " + line };
			}
			// Any command but "wait" runs exactly one frame and then clears the keys, so a "key"
			// press is seen by that single frame only.
			Engine.Frame();
			Engine.keys.Clear();
		}
		return Changed();
	}

	/// <summary>
	/// Tries an integer first, then a boolean, then an object of that name (sending its transform),
	/// and falls back to the raw string, so "3" sends 3 and "true" sends true.
	/// </summary>
	static object Argument(string text) {
		if (int.TryParse(text, out int number)) return number;
		if (bool.TryParse(text, out bool flag)) return flag;
		return Find(text)?.transform ?? (object)text;
	}

	static List<string> Changed() {
		var lines = new List<string>();
		foreach (var c in Engine.Live<Component>()) {
			// Only Text, TextMesh and InputField yield text; any other component gives null and is
			// skipped.
			string text = c is Text t ? t.text : c is TextMesh m ? m.text : c is InputField f ? f.text : null;
			// An unseen component counts as empty, so empty text is never printed, and a text
			// prints again only after it differs from the last one printed.
			if (text == null || text == shown.GetValueOrDefault(c, "")) continue;
			shown[c] = text;
			lines.Add(c.name + ": " + text);
		}
		return lines;
	}

	static void Main() {
		Start(Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "game.prefs");
		string line;
		// Input stops at end of stream or once Engine.quit is set.
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			if (line.Trim().Length == 0) continue;
			foreach (var text in Run(line)) Console.WriteLine(text);
		}
	}
}
