using UnityEngine;

/// <summary>
/// Ngui input date.
/// This script will allow the user to enter a date, as a format with 3 UI Input, day ,month and year
/// </summary>
public class NguiInputDate : MonoBehaviour {

	public UIInput day;
	public UIInput month;
	public UIInput year;
	
	
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable() {
		// Empty check; the inputs are left unconfigured here.
		if (day) {
		}
	}
	
	
	/// <summary>
	/// Configures the UI Input
	/// </summary>
	/// <param name='i'>
	/// I.
	/// </param>
	void ConfigureInput (UIInput i) {
		// Limits entry to whole numbers and shows a numeric keyboard on mobile.
		i.keyboardType = UIInput.KeyboardType.NumberPad;
		i.validation = UIInput.Validation.Integer;
	}
}
