// Stand-in for the Unity engine (UnityEngine): plain working replacement written for this project, not Unity's code.
// Application, Screen, QualitySettings, Shader, Debug, Gizmos.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer, IPhonePlayer, Android
	}

	public enum SystemLanguage
	{
		English, German
	}

	public static class Application
	{
		// Settable by the host.
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static string identifier { get; set; } = DefaultIdentifier;
		public static int targetFrameRate { get; set; } = -1;

		const string DefaultIdentifier = "com.example.game";

		// Every address OpenURL was asked to open, in order.
		public static readonly List<string> openedURLs = new List<string>();

		public static void OpenURL(string url)
		{
			openedURLs.Add(url);
		}

		internal static void ResetState()
		{
			platform = RuntimePlatform.Android;
			systemLanguage = SystemLanguage.English;
			identifier = DefaultIdentifier;
			targetFrameRate = -1;
			openedURLs.Clear();
		}
	}

	public enum ScreenOrientation
	{
		Portrait, PortraitUpsideDown, LandscapeRight, AutoRotation
	}

	public static class Screen
	{
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.AutoRotation;
		internal const float width = 1920;
		internal const float height = 1080;
	}

	public static class QualitySettings
	{
		public static bool realtimeReflectionProbes { get; set; } = true;
	}

	public static class Shader
	{
		public static void EnableKeyword(string keyword)
		{
		}
	}

	// Writes to the console (all to stdout).
	public static class Debug
	{
		public static void Log(object message) => Write("", message);
		public static void LogWarning(object message) => Write("Warning: ", message);
		public static void LogError(object message) => Write("Error: ", message);

		static void Write(string prefix, object message)
		{
			string line = prefix + (message?.ToString() ?? "Null");
			if (Host.echoLog) {
				Console.WriteLine(line);
			}
		}
	}

	// Nothing is drawn.
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}
	}
}
