/*
 * Creates Unity primitive shapes from a name string, gives them a fixed local pose and scale,
 * hands each to m_Anamorphosis and keeps it in m_Shapes for counting. Start must run before
 * AddShape or numberShape, since it creates the list and the default vectors. A shape chosen with
 * SelectShape is dragged by MoveShape from touch or mouse deltas until DeselectShape clears it,
 * and the static instance property finds and caches the scene's Geometrizer.
 */
using System.Collections.Generic;

using UnityEngine;

public class Geometrizer : MonoBehaviour
{

	private const string CUBE = "cube";
	private const string SPHERE = "sphere";
	private const string TRIANGLE = "triangle";
	private const string SMALL_PREFIX = "small";
	
	private const char SHAPE_NAME_SEPARATOR = '_';
	
	private const float DEFAULT_SCALE_VALUE = 0.6f;
	private const float SMALL_SCALE_VALUE = 0.3f;
	/// <summary>
	/// Multiplies input deltas: a touch delta of (40, -20) pixels moves the shape by (0.2, -0.1)
	/// local units.
	/// </summary>
	private const float MOVE_SPEED=0.005f;
	
	/// <summary>
	/// Only read by isNumberMaxShapeReached; AddShape itself does not check it.
	/// </summary>
	private const int NUMBER_MAX_SHAPE=4;
	
	public Anamorphosis m_Anamorphosis;
	
	private List<GameObject> m_Shapes;
	
	private Vector3 m_DefaultScale;
	private Vector3 m_SmallScale;
	private Vector3 m_CurrentScale;
	
	private Vector3 m_DefaultPosition;
	private Vector3 m_DefaultRotation;
	private Vector3 m_CubeRotation;
	private Vector3 m_CurrentRotation;
	
	private Transform m_SelectedShapeTransform;
	
	private static Geometrizer s_Instance;
	
	private bool m_HasShapeSelected = false;
	
	void Start ()
	{
		m_Shapes = new List<GameObject> ();
		
		m_DefaultPosition = new Vector3 (0, 0, 0.8f);
		
		m_DefaultRotation = Vector3.zero;
		m_CubeRotation = new Vector3 (15, 40, 0);
		
		m_DefaultScale = new Vector3 (DEFAULT_SCALE_VALUE, DEFAULT_SCALE_VALUE, DEFAULT_SCALE_VALUE);
		m_SmallScale = new Vector3 (SMALL_SCALE_VALUE, SMALL_SCALE_VALUE, SMALL_SCALE_VALUE);
	}
	
	public void SelectShape (Transform p_SelectedTransformShape)
	{
		m_SelectedShapeTransform = p_SelectedTransformShape;
		m_HasShapeSelected = true;
	}
	public void DeselectShape ()
	{
		m_SelectedShapeTransform = null;
		m_HasShapeSelected = false;
	}
	
	public void MoveShape()
	{
		if (Application.platform == RuntimePlatform.Android ||
			Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Vector2 touchDeltaPos = Input.GetTouch(0).deltaPosition;
			// Reads only the first touch; MoveShape must run while a touch exists and after
			// SelectShape, as neither is checked here.
			m_SelectedShapeTransform.localPosition += new Vector3(touchDeltaPos.x * MOVE_SPEED, touchDeltaPos.y * MOVE_SPEED, 0);
		}
		else
		{
			m_SelectedShapeTransform.localPosition += new Vector3(Input.GetAxis("Mouse X") * MOVE_SPEED, Input.GetAxis("Mouse Y") * MOVE_SPEED, 0);
		}
		
	}
	
	public static Geometrizer instance {
		get { 
			if (s_Instance == null) {
				// The scene search runs only while the cache is null, so it repeats on every
				// access when no Geometrizer exists.
				s_Instance = FindObjectOfType (typeof(Geometrizer)) as Geometrizer;
			}
			return s_Instance;
		}
	}
	
	public int numberShape {
		get { return m_Shapes.Count;}
	}
	
	public bool hasShapeSelected {
		get { return m_HasShapeSelected;}
	}
	
	public void AddShape(string p_s_ShapeName, 
						System.Func<bool> p_OnAddAllowed, 
						System.Action p_OnAddSuccess, 
						System.Action p_OnAddError)
	{
		// A null p_OnAddAllowed counts as allowed; a false result calls p_OnAddError and creates
		// nothing.
		if (p_OnAddAllowed != null && ! p_OnAddAllowed())
		{
			if (p_OnAddError != null)
			{
				p_OnAddError();
			}
			return;
		}
		
		string s_ShapeName;
		GameObject goAddShape;
		
		// A name containing small must be prefix, separator, shape: small_cube gives names[1] =
		// cube at scale 0.3, while plain cube gets 0.6.
		if (p_s_ShapeName.Contains(SMALL_PREFIX))
		{
			string[] names = p_s_ShapeName.Split(SHAPE_NAME_SEPARATOR);
			s_ShapeName = names[1];
			m_CurrentScale = m_SmallScale;
		}
		else
		{
			s_ShapeName = p_s_ShapeName;
			m_CurrentScale = m_DefaultScale;
		}
		
		switch (s_ShapeName)
		{
			case CUBE:
				goAddShape = GameObject.CreatePrimitive (PrimitiveType.Cube);
				m_CurrentRotation = m_CubeRotation;
				break;
			
			case SPHERE:
				goAddShape = GameObject.CreatePrimitive (PrimitiveType.Sphere);
				m_CurrentRotation = m_DefaultRotation;
				break;
			
			// Any other name, triangle included, yields a cylinder.
			default:
				goAddShape = GameObject.CreatePrimitive (PrimitiveType.Cylinder);
				break;
		}
			
		// The shape is registered and counted before its transform is set here.
		m_Anamorphosis.AddShape(goAddShape);
		m_Shapes.Add (goAddShape);
		
		goAddShape.transform.localPosition = m_DefaultPosition;
		goAddShape.transform.localEulerAngles = m_CurrentRotation;
		goAddShape.transform.localScale = m_CurrentScale;
		
		if (p_OnAddSuccess != null)
		{
			p_OnAddSuccess();
		}

	}
	
	public bool isNumberMaxShapeReached ()
	{
		// True at four or more shapes; a caller can pass its negation as p_OnAddAllowed to cap
		// AddShape.
		return m_Shapes.Count >= NUMBER_MAX_SHAPE;
	}
}
