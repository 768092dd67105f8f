// Stand-in for Unity's IMGUI Event and EventType (Unity engine, not available here): the event OnGUI is
// running for, set by GUIFrame; Use() marks it used so later controls leave it.
namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		Repaint = 7,
		Layout = 8,
		Used = 12
	}

	public sealed class Event
	{
		public static Event current { get; set; }

		public EventType type;
		/// <summary>Where the mouse is, in screen pixels from the top-left (NaN for a click queued for a text).</summary>
		internal readonly Vector2 point;
		/// <summary>The GUILayout control text a queued click is for, else null.</summary>
		internal readonly string text;

		internal Event(EventType type, Vector2 point, string text)
		{
			this.type = type;
			this.point = point;
			this.text = text;
		}

		public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp; } }

		public void Use() { type = EventType.Used; }
	}
}
