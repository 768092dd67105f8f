/*
 * Selects the shape under the mouse by casting a ray from m_CameraForRayCast. While the shape is
 * selected, the Geometrizer singleton moves it on each repaint, and it is released on button up.
 * AddShape passes shape creation to Geometrizer, along with a capacity check and an error window.
 */
using UnityEngine;

public class GeometrizerListenerGUI : ListenerGUI {
	
    public Camera m_CameraForRayCast;
    /// <summary>
    /// Filled by isTouchShape and read right after in OnGUI, so the hit only holds for a pass where
    /// the raycast returned true.
    /// </summary>
    private RaycastHit m_Hit;
    


    //Here Event GUI
    private void OnGUI()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (isTouchShape())
                Geometrizer.instance.SelectShape(m_Hit.transform);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            Geometrizer.instance.DeselectShape();
        }


        // The shape moves once a frame, on the Repaint event, while selected; on mobile only while
        // the first finger is moving.
        if (Event.current.type == EventType.Repaint && Geometrizer.instance.hasShapeSelected && isTouchModed())
            Geometrizer.instance.MoveShape();
   
    }






    //Here User Function
    public void AddShape(string p_s_ShapeName)
    {
        Geometrizer.instance.AddShape(p_s_ShapeName, OnAddAllow, null, OnAddError);
    }

    private bool isTouchShape()
    {
        Ray l_Ray = m_CameraForRayCast.ScreenPointToRay(Input.mousePosition);
        return Physics.Raycast(l_Ray, out m_Hit);
    }
    
    private bool isTouchModed()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved;
        }
        return true;
    }

    private bool OnAddAllow()
    {
        return !Geometrizer.instance.isNumberMaxShapeReached();
    }

    private void OnAddError()
    {
        MyGuiWindowManager.instance.removeAllWindow();
        // Windows are cleared first because createMessageWindow adds ID 300 with Dictionary.Add,
        // which throws if that ID is still open.
        MyGuiWindowManager.instance.createMessageWindow(300, m_WindowSize, "Error", "EPIC FAIL !", MyGuiWindowManager.WindowType.okBtn);
    }
}
