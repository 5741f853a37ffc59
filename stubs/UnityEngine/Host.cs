/*
 * Stand-in for the Unity engine (not the engine itself): input, screen, time, scene loading, the
 * log, layers and Resources. Input, screen size and time are values that the host sets; scenes are
 * not loaded, only recorded; Resources.Load reads the game's list of placeholder assets,
 * Resources/Placeholders.txt beside the program.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Input
	{
		public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
		/// <summary>Buttons that went down this frame; Engine.Step empties it.</summary>
		public static readonly HashSet<string> ButtonsDown = new HashSet<string>();
		public static readonly bool[] MouseButtons = new bool[3];

		public static Vector3 mousePosition { get; set; }

		public static float GetAxis(string axisName)
		{
			float v;
			return Axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
		public static bool GetButtonDown(string buttonName) { return ButtonsDown.Contains(buttonName); }
		public static bool GetMouseButton(int button) { return MouseButtons[button]; }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
	}

	public static class Time
	{
		public static float deltaTime { get; set; }
	}

	public static class Application
	{
		public static int loadedLevel { get; private set; }

		public static void LoadLevel(int index) { loadedLevel = index; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class LayerMask
	{
		static readonly string[] names =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", "2DCityObject", "", "", "", "", "", "", "",
			"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", ""
		};

		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspectorAttribute : Attribute { }

	/// <summary>
	/// Each line of the placeholder list is an asset: its path, its type and, for a game object,
	/// its components; lines indented by one space are children of the game object above.
	/// </summary>
	public static class Resources
	{
		static Dictionary<string, Object> assets;

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (assets == null) assets = Read(Path.Combine(AppContext.BaseDirectory, "Resources", "Placeholders.txt"));
			Object o;
			return assets.TryGetValue(path, out o) && systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}

		static Dictionary<string, Object> Read(string file)
		{
			Dictionary<string, Object> list = new Dictionary<string, Object>();
			GameObject last = null;
			foreach (string line in File.ReadAllLines(file))
			{
				string[] words = line.Trim().Split(' ');
				if (line.Length == 0 || line[0] == '#') continue;
				if (line[0] == ' ')
				{
					GameObject child = Prefab(words, 1);
					child.transform.SetParentRaw(last.transform);
					continue;
				}
				string name = words[0].Substring(words[0].LastIndexOf('/') + 1);
				Object asset;
				if (words[1] == "GameObject") asset = last = Prefab(words, 2);
				else if (words[1] == "Material") asset = new Material(name);
				else asset = (Object)Activator.CreateInstance(typeof(Object).Assembly.GetType("UnityEngine." + words[1]));
				asset.name = name;
				list[words[0]] = asset;
			}
			return list;
		}

		/// <summary>Prefabs stay out of the scene; a mesh is a unit cube named after its object.</summary>
		static GameObject Prefab(string[] words, int first)
		{
			GameObject go = new GameObject(words[0].Substring(words[0].LastIndexOf('/') + 1));
			go.inScene = false;
			Engine.objects.Remove(go);
			for (int i = first; i < words.Length; i++)
			{
				Component c = go.AddComponent(typeof(Object).Assembly.GetType("UnityEngine." + words[i]));
				MeshFilter filter = c as MeshFilter;
				if (filter != null) filter.mesh = new Mesh { name = go.name, bounds = new Bounds(Vector3.zero, Vector3.one) };
			}
			return go;
		}
	}
}
