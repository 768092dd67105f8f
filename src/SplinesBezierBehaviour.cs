/*
 * Moves a target transform along a closed curve through the child transforms of pointsParent,
 * taken in name order. Init builds the curves once in Start. After that, each write to Ratio wraps
 * the value into 0 to 1 and places and turns the target at that fraction of the curve. When
 * useSplineUp is set, a second curve runs through each point offset along a chosen local axis, and
 * it gives the up direction so the target can roll along the path. OnDrawGizmos rebuilds the same
 * curves on every editor redraw to show the path, the up curve and the links between them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SplinesBezierBehaviour : MonoBehaviour
{
	public enum SplineUpAxis
	{
		AxisX,
		AxisY,
		AxisZ,
		InvertAxisX,
		InvertAxisY,
		InvertAxisZ
	}
	public Transform target;
	public bool useSplineUp;
	public bool useSplineLinear;
	public Vector3 localPositionOffset = Vector3.zero;
	public Vector3 localRotationOffset = Vector3.zero;
	public SplineUpAxis upAxis = SplineUpAxis.AxisY;
	public Transform pointsParent;
	private float ratio;
	private LTSpline spline;
	private LTSpline splineUp;
	private LTSpline splineLinear;
	
	void Awake()
	{
		// Puts the target on the first child in hierarchy order before any Ratio is set.
		target.position = pointsParent.GetChild(0).position;
	}
	// Use this for initialization
	void Start ()
	{
		Init ();
	}
	
	void Init()
	{
		if (pointsParent == null)
		{
			Debug.LogError("Parent point is not set");
			return;
		}
		
		// With fewer than three points no curve is built and all three spline fields stay null.
		if (pointsParent.childCount < 3)
		{
			Debug.LogError("Parent point has not enought children");
			return;
		}
		
		this.spline = new LTSpline (GetPointsParentChildren ().ToArray ());
		this.splineUp = new LTSpline (GetPointsUpParentChildren ().ToArray ());
		this.splineLinear = new LTSpline (GetPointsUpParentChildren ().ToArray ());
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public float Ratio {
		get {
			return this.ratio;
		}
		set {
			// Compares the raw value before wrapping, so writing 1 while ratio is 0 still wraps to
			// 0 and re-places the target.
			if (value == ratio) {
				return;
			}
			
			// Wraps into the range 0 to 1: 1.25 becomes 0.25 and -0.1 becomes 0.9, so the target
			// can be driven past the end and keeps looping.
			ratio = Mathf.Repeat (value, 1f);
			
			PlaceTransform ();
		}
	}
	
	List<Transform> GetTransformPointsParentChildren ()
	{
		var pointsList = new List<Transform>();
		
		if (pointsParent == null)
		{
			return null;
		}
		
		foreach (Transform t in pointsParent) {
			pointsList.Add (t);
		}
		
		// Sorts by name with a culture-aware comparison, so a point named P10 comes before P2; pad
		// numbers in names to keep the intended order.
		pointsList.Sort (delegate (Transform x, Transform y){return String.Compare(x.name, y.name);});
		
		var first = pointsList [0];
		var second = pointsList [1];
		var last = pointsList [pointsList.Count - 1];
		
		// For sorted points A, B, C, D the list becomes D, A, B, C, D, A, B. The first and last
		// entries only guide the curve, so it runs A to B to C to D and back to A, closing the
		// loop that Ratio wraps around.
		pointsList.Insert (0, last);
		pointsList.Insert (pointsList.Count, first);
		pointsList.Insert (pointsList.Count, second);
		
		return pointsList;
	}
	
	List<Vector3> GetPointsParentChildren ()
	{
		var childrenList = new List<Transform>();
		
		if (pointsParent == null)
		{
			return null;
		}
		
		childrenList = this.GetTransformPointsParentChildren();
		
		return childrenList.ConvertAll (delegate (Transform input) {
			return input.position;
		});
	}
	
	List<Vector3> GetPointsUpParentChildren ()
	{
		var childrenList = new List<Transform>();
		
		if (pointsParent == null)
		{
			return null;
		}
		
		childrenList = this.GetTransformPointsParentChildren();
		
		return childrenList.ConvertAll (delegate (Transform input) {
			// Each up point sits one unit along the chosen local axis, since Transform axis
			// vectors are unit length.
			return input.position + GetTransformAxis(input, upAxis);
		});
	}
	
	Vector3 GetTransformAxis(Transform t, SplineUpAxis axis)
	{
		switch (axis) {
		
		case SplineUpAxis.AxisX:
			return t.right;
		case SplineUpAxis.AxisY:
			return t.up;
		case SplineUpAxis.AxisZ:
			return t.forward;
		case SplineUpAxis.InvertAxisX:
			return -t.right;
		case SplineUpAxis.InvertAxisY:
			return -t.up;
		case SplineUpAxis.InvertAxisZ:
			return -t.forward;
		default:
			return Vector3.zero;
			
		}
	}
	
	public void PlaceTransform ()
	{
		if (this.target == null)
		{
			return;
		}
		
		
		Vector3 point = GetPoint (ratio);
		// Looks 0.001 ahead, wrapped, so at ratio 0.9995 the target faces the point at 0.0005
		// across the loop seam.
		Vector3 lookTarget = GetPoint (Mathf.Repeat (ratio + 0.001f, 1));
		
		target.position = point;
		
		if (!useSplineUp) {
			this.target.LookAt (lookTarget, Vector3.up);
		} else {
			Vector3 upWorldPosition = GetPoint (ratio, splineUp);
			// Up is the up curve minus the path at the same ratio, so it blends smoothly between
			// the points' own axes instead of jumping.
			Vector3 upDirection = upWorldPosition - point;
			this.target.LookAt (lookTarget, upDirection);
		}
		
		// Offsets apply after LookAt and in the target's own space, so they move and turn it
		// relative to its heading on the curve.
		target.Translate (this.localPositionOffset);
		target.Rotate (this.localRotationOffset);
	}
	
	public Vector3 GetPoint (float r)
	{
		return this.GetPoint (r, this.spline);
	}
	
	public Vector3 GetPoint (float r, LTSpline s)
	{
		return s.point (r);
	}
	
	void OnDrawGizmos ()
	{
		Gizmos.color = Color.white;
		
		if (pointsParent == null)
		{
			return;
		}
		
		if (pointsParent.childCount < 3)
		{
			return;
		}
		
		var pointsParentChildren = GetPointsParentChildren();
		LTSpline line = new LTSpline (pointsParentChildren.ToArray ());
		gizmoDrawSpline (line, Color.white);
		
		if (useSplineUp) {
			var pointsUpParentChildren = GetPointsUpParentChildren();
			LTSpline lineUp = new LTSpline (pointsUpParentChildren.ToArray ());
			gizmoDrawSpline (lineUp, Color.red);
			gizmoDrawSplinesDistance (line, lineUp, Color.gray);
		}
	}
	
	public void gizmoDrawSpline (LTSpline line, Color c)
	{
		Gizmos.color = c;
		Vector3 prevPt = line.point (0f);
		// Draws the curve as 120 straight segments sampled evenly in ratio.
		for (int i = 1; i <= 120; i++)
		{
			float t = i/120f;
			Vector3 currPt = line.point (t);
			Gizmos.DrawLine (currPt, prevPt);
			prevPt = currPt;
		}
		
		// Blue lines join the first two and last two padded points, which are D to A and B to A in
		// the A to D example.
		var childrens = GetPointsParentChildren ();
		Gizmos.color = Color.blue;
		Gizmos.DrawLine (childrens [0], childrens [1]);
		var lastIndex = childrens.Count - 1;
		Gizmos.DrawLine (childrens [lastIndex], childrens [lastIndex - 1]);
	}
	
	public void gizmoDrawSplinesDistance (LTSpline line1, LTSpline line2, Color c)
	{
		Gizmos.color = c;
		// Draws 121 rungs from the path to the up curve at equal ratios, showing the up direction
		// used along the path.
		for (int i = 0; i <= 120; i++)
		{
			float t = i / 120f;
			Vector3 ptLine1 = line1.point (t);
			Vector3 ptLine2 = line2.point (t);
			Gizmos.DrawLine (ptLine1, ptLine2);
		}
	}
}
