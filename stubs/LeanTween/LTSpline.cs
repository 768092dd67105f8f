// Stand-in for LeanTween's LTSpline (LeanTween plug-in, not available here): a Catmull-Rom curve through the
// given points, where the first and last points only steer the curve's ends; point(t) is the point at the
// fraction t (0 to 1) of the curve's length.
using UnityEngine;

public class LTSpline
{
	const int Steps = 32;
	Vector3[] pts;
	float[] lengths;

	public LTSpline(params Vector3[] pts)
	{
		this.pts = pts;
		int count = (pts.Length - 3) * Steps;
		lengths = new float[count + 1];
		Vector3 prev = Segment(0, 0f);
		for (int i = 1; i <= count; i++)
		{
			Vector3 p = i % Steps == 0 ? Segment(i / Steps - 1, 1f) : Segment(i / Steps, (i % Steps) / (float)Steps);
			lengths[i] = lengths[i - 1] + Vector3.Distance(prev, p);
			prev = p;
		}
	}

	public Vector3 point(float ratio)
	{
		float target = Mathf.Clamp01(ratio) * lengths[lengths.Length - 1];
		int k = 0;
		while (k < lengths.Length - 2 && lengths[k + 1] < target) k++;
		float span = lengths[k + 1] - lengths[k];
		float g = (k + (span > 0f ? (target - lengths[k]) / span : 0f)) / Steps;
		int seg = Mathf.Min((int)g, pts.Length - 4);
		return Segment(seg, g - seg);
	}

	Vector3 Segment(int i, float u)
	{
		Vector3 p0 = pts[i], p1 = pts[i + 1], p2 = pts[i + 2], p3 = pts[i + 3];
		return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
	}
}
