// Stand-in for UnityEngine's Input, Touch, TouchPhase and KeyCode (Unity engine, not available here): the host's
// part sets touches, mouse, keys and axes; a press or release set between frames counts as "Down"/"Up" during
// the next frame only.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Ended }

	public enum KeyCode { Escape = 27, P = 112, R = 114 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Touch[] current = new Touch[0];
		static readonly Dictionary<int, bool> mouse = new Dictionary<int, bool>();
		static readonly Dictionary<int, int> mouseChanged = new Dictionary<int, int>();
		static readonly Dictionary<KeyCode, bool> keys = new Dictionary<KeyCode, bool>();
		static readonly Dictionary<KeyCode, int> keyChanged = new Dictionary<KeyCode, int>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		static Input() { Host.Resetting += Reset; }
		static void Reset()
		{
			current = new Touch[0];
			mouse.Clear(); mouseChanged.Clear(); keys.Clear(); keyChanged.Clear(); axes.Clear();
			mousePosition = Vector3.zero;
			gyro = new Gyroscope();
			compass = new Compass();
			location = new LocationService();
		}

		// Touches
		// As on a phone, the first touch moves the mouse position.
		public static void SetTouches(params Touch[] touches)
		{
			current = touches ?? new Touch[0];
			if (current.Length > 0) mousePosition = current[0].position;
		}
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static int touchCount { get { return current.Length; } }
		public static Touch GetTouch(int index) { return current[index]; }

		// Mouse
		public static Vector3 mousePosition { get; set; }
		public static void SetMouseButton(int button, bool pressed) { Set(mouse, mouseChanged, button, pressed); }
		public static bool GetMouseButtonDown(int button) { return Held(mouse, button) && ChangedNow(mouseChanged, button); }
		public static bool GetMouseButtonUp(int button) { return !Held(mouse, button) && ChangedNow(mouseChanged, button); }

		// Keys
		public static void SetKey(KeyCode key, bool pressed) { Set(keys, keyChanged, key, pressed); }
		public static bool GetKeyDown(KeyCode key) { return Held(keys, key) && ChangedNow(keyChanged, key); }

		// Axes ("Mouse X", "Horizontal", ...)
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }

		// Sensors
		public static Gyroscope gyro { get; private set; } = new Gyroscope();
		public static Compass compass { get; private set; } = new Compass();
		public static LocationService location { get; private set; } = new LocationService();

		static void Set<K>(Dictionary<K, bool> state, Dictionary<K, int> changed, K k, bool pressed)
		{
			if (Held(state, k) == pressed) return;
			state[k] = pressed;
			changed[k] = Time.frameCount + 1;
		}
		static bool Held<K>(Dictionary<K, bool> state, K k) { bool b; return state.TryGetValue(k, out b) && b; }
		static bool ChangedNow<K>(Dictionary<K, int> changed, K k) { int f; return changed.TryGetValue(k, out f) && f == Time.frameCount; }
	}

	// Device gyroscope: the host's part sets attitude and gravity.
	public class Gyroscope
	{
		public bool enabled { get; set; }
		public float updateInterval { get; set; } = 0.0166f;
		public Quaternion attitude { get; set; } = Quaternion.identity;
		public Vector3 gravity { get; set; } = new Vector3(0f, 0f, -1f);
	}

	// Device compass: the host's part sets the raw field, heading and timestamp.
	public class Compass
	{
		public bool enabled { get; set; }
		public Vector3 rawVector { get; set; }
		public float magneticHeading { get; set; }
		public float trueHeading { get; set; }
		public double timestamp { get; set; }
	}
}
