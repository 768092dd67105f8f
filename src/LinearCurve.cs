/*
 * Moves m_Target along a chain of transforms with iTween, one segment per MoveTo call. Awake
 * gathers the points, Start puts the target on the first point and starts the first move, and
 * NextIndex, reached from Update's distance check or from iTween's oncomplete callback, advances
 * m_i_index and starts the next move.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LinearCurve : MonoBehaviour 
{
	public Transform m_Target;
	public List<Transform> m_PosCurve = new List<Transform>();
	
	int m_i_index = 1;

	public Transform m_ParentCurve;
	public bool m_b_Loop;

	Hashtable m_Hash = new Hashtable ();

	/// <summary>
	/// Stays true until Start launches the first move, so Update does nothing before then.
	/// </summary>
	bool m_b_isCompleted = true;


	void Awake(){
		if(m_ParentCurve.childCount > 0){
			for (int i=0; i <m_ParentCurve.childCount; i++)
			{
				m_PosCurve.Add(m_ParentCurve.GetChild(i));
			}
		}
	}

	// Use this for initialization
	void Start () 
    {
        Debug.Log(iTween.PathLength(m_PosCurve.ToArray()));

        m_Target.position =  m_PosCurve[0].position;

		m_Hash.Add ("position",m_PosCurve [m_i_index].position);
		m_Hash.Add ("orienttopath",true);
		m_Hash.Add ("speed",25*0.01f);
		m_Hash.Add ("islocal",true);
        m_Hash.Add("oncompletetarget", this.gameObject);
		m_Hash.Add ("oncomplete","NextIndex");

        m_b_isCompleted = false;

		iTween.MoveTo(m_Target.gameObject,m_Hash);
    }
	
	// Update is called once per frame
	void Update () 
    {
		if(m_b_isCompleted)
			return;

        if (m_i_index < m_PosCurve.Count)
        {
			// Coming within 0.4 units of the point at m_i_index counts as reaching it.
			if(Vector3.Distance(m_Target.position,m_PosCurve [m_i_index].position) < 0.4f)
			{
				NextIndex();
			}
		
        }
		else if(m_b_Loop)
		{
			// Reset to 0 so that NextIndex raises it to 1 and aims at the point after it.
			m_i_index = 0;
			NextIndex();
		}
		else
		{
			 m_b_isCompleted = true;
			Debug.Log("Change Curve");
		}

		if (Input.GetKeyDown(KeyCode.P))
		{
			iTween.Pause();
		}

		if (Input.GetKeyDown(KeyCode.R))
		{
			iTween.Resume();
		}
    }

	public void NextIndex()
	{
        m_Hash.Clear();
        m_i_index++;

        // Aims one point past the new index, and near the end reuses the last point; with 5 points
        // and index 4, 4 + 1 < 5 fails and it aims at m_PosCurve[4].
        if (m_i_index + 1 < m_PosCurve.Count)
        {
            m_Hash.Add("position", m_PosCurve[m_i_index+1].position);
        }
        else
        {
            m_Hash.Add("position", m_PosCurve[m_PosCurve.Count - 1].position);
        }

		m_Hash.Add ("orienttopath",true);
		m_Hash.Add ("speed",25*0.01f);
		m_Hash.Add ("islocal",true);
        m_Hash.Add("oncompletetarget", this.gameObject);
        m_Hash.Add("oncomplete", "NextIndex");

        iTween.MoveTo(m_Target.gameObject, m_Hash);
	
	}


}
