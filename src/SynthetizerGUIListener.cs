using UnityEngine;

public class SynthetizerGUIListener : ListenerGUI
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
