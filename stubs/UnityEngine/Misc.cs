// Stand-in for the rest of UnityEngine that the scripts call: PlayerPrefs kept in a file, levels, Resources,
// WWW (a real HTTP GET), Debug, Input, and plain holders for what the scripts set and read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace UnityEngine {
	public static class PlayerPrefs {
		static string file;
		static Dictionary<string, object> values;
		internal static void Open(string path) {
			file = path;
			values = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('\t', 3))
				.ToDictionary(p => p[0], p => p[1] == "int" ? (object)int.Parse(p[2]) : p[2]) : new Dictionary<string, object>();
		}
		static void Save() => File.WriteAllLines(file, values.Select(v => v.Key + "\t" + (v.Value is int ? "int" : "string") + "\t" + v.Value));
		public static bool HasKey(string key) => values.ContainsKey(key);
		public static int GetInt(string key) => values.TryGetValue(key, out var v) && v is int i ? i : 0;
		public static string GetString(string key) => values.TryGetValue(key, out var v) && v is string s ? s : "";
		/// <summary>
		/// Each set rewrites the whole file at once; Unity keeps changes in memory until
		/// PlayerPrefs.Save or quit.
		/// </summary>
		public static void SetInt(string key, int value) { values[key] = value; Save(); }
		public static void SetString(string key, string value) { values[key] = value; Save(); }
		public static void DeleteAll() { values.Clear(); Save(); }
	}

	public static class Application {
		public static int loadedLevel { get; internal set; }
		/// <summary>Rebuilds the level at the end of the frame.</summary>
		public static void LoadLevel(int index) => Engine.levelToLoad = index;
		public static void Quit() => Engine.quit = true;
	}

	public static class Resources {
		/// <summary>
		/// A path with no entry throws KeyNotFoundException here, whereas Unity's Resources.Load
		/// returns null.
		/// </summary>
		public static Object Load(string path) => Engine.prefabs[path];
	}

	/// <summary>A real HTTP GET, done at once; HttpClient takes its proxy from http_proxy.</summary>
	public class WWW {
		public string error, text;
		public WWW(string url) {
			try {
				using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
				var response = client.GetAsync(url).Result;
				text = response.Content.ReadAsStringAsync().Result;
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				error = (e.InnerException ?? e).Message;
			}
		}
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
	}

	public enum KeyCode { Escape, Home, Menu }

	public static class Input {
		public static bool GetKey(KeyCode key) => Engine.keys.Contains(key);
	}

	public static class Gizmos {
		public static Color color;
		/// <summary>
		/// Draws nothing here; only the colour field keeps what the scripts set.
		/// </summary>
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public class HideInInspector : Attribute { }

	public class HeaderAttribute : Attribute {
		public HeaderAttribute(string header) { }
	}

	public class Sprite : Object { }
	public class Material {
		public Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public void SetColor(string property, Color color) => colors[property] = color;
	}
	public class Renderer : Component { public Material material = new Material(); }
	public class SpriteRenderer : Renderer { public Sprite sprite; }
	public class TextMesh : Component { public string text = ""; }
	public class RectTransform : Component { public Vector2 offsetMax; }
	public class Mesh : Object { public Vector3[] vertices; }
	public class MeshFilter : Component { public Mesh mesh; }
	public class ParticleSystem : Component { }
	public class Animator : Behaviour {
		public string state;
		public void Play(string stateName) => state = stateName;
	}
	public class AudioSource : Behaviour {
		public bool isPlaying;
		public void Play() => isPlaying = true;
	}
	public class Camera : Behaviour {
		public float orthographicSize = 5;
		public static Camera main => Engine.objects.FirstOrDefault(g => g.tag == "MainCamera" && g.activeInHierarchy)?.GetComponent<Camera>();
	}
}

namespace UnityEngine.UI {
	public class Text : Behaviour {
		public string text = "";
		public Color color = Color.white;
	}
	public class Image : Behaviour { public Color color = Color.white; }
	public class Selectable : Behaviour { public bool interactable = true; }
	public class Button : Selectable { }
	public class Toggle : Selectable { public bool isOn; }
	public class InputField : Behaviour { public string text = ""; }
}

namespace UnityEngine.SocialPlatforms {
	/// <summary>Only the namespace is used.</summary>
	interface ILocalUser { }
}
