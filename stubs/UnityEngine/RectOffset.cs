// Stand-in for Unity's RectOffset (Unity engine, not available here): margins taken off a rect's sides.
using System;

namespace UnityEngine
{
	[Serializable]
	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;

		public Rect Remove(Rect rect)
		{
			return new Rect(rect.x + left, rect.y + top, rect.width - left - right, rect.height - top - bottom);
		}
	}
}
