using UnityEngine;

/// <summary>
/// A menu button shown and hidden with a TelletiaGuiMap, which switches its enabled; it adds no behaviour.
/// </summary>
public class BasicMenuButton : MonoBehaviour
{
}
