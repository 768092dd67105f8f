/*
 * Animates chosen colour properties on one renderer's materials back and forth between two
 * colours. Update lerps each ColorInterpolation entry from currentColor1 to currentColor2 over
 * interpolationTime and waits switchDelay; Switch then swaps every pair so the next pass runs in
 * reverse. Start replaces color1 with the material's current colour, and disabling writes color1
 * back. The private enable and disable methods let SendMessage toggle the effect.
 */
using UnityEngine;

[System.Serializable]
public class ColorInterpolation{
	public string colorName;
	public int materialId;
	public Color color1=Color.black;
	public Color color2 = Color.white;
	public bool active = true;
	
	[HideInInspector]
	public Color currentColor1,currentColor2;
	
	public void Init(){
		ResetCurrentColors();
	}
	
	public void SwitchColors(){
		Color tmp = currentColor1;
		currentColor1 = currentColor2;
		currentColor2 = tmp;
	}
	
	private void ResetCurrentColors(){
		currentColor1 = color1;
		currentColor2 = color2;
	}
}

[AddComponentMenu("Telletia/Render/Color Ping Pong")]
public class ColorPingPong : MonoBehaviour {
	
	public Renderer targetRenderer;
	public float switchDelay;

	public ColorInterpolation[] shaderColors;

	private float currentTime =0;
	public float interpolationTime =1;
	
	void OnEnable(){
		currentTime =0;
	}
	
	void OnDisable(){
		foreach (ColorInterpolation c in shaderColors) {
			c.Init();
			// Renderer.materials returns instanced materials, so these colour changes affect only
			// this renderer.
			targetRenderer.materials[c.materialId].SetColor(c.colorName,c.color1);
		}
	}
	
	// Load initial color from material
	void Start(){
		foreach (ColorInterpolation c in shaderColors) {
			// An entry whose property is missing keeps its Inspector color1 and is never animated,
			// because Update checks the same property.
			if(targetRenderer.materials[c.materialId].HasProperty(c.colorName)){
				c.color1 = targetRenderer.materials[c.materialId].GetColor(c.colorName);
				c.Init();
			}
		}
	}
	
	void Update () {
		currentTime+=Time.deltaTime;
		
		foreach (ColorInterpolation c in shaderColors) {
			
			if(c.active && targetRenderer.materials[c.materialId].HasProperty(c.colorName)){
					targetRenderer.materials[c.materialId].SetColor(
						c.colorName,
						Color.Lerp(
							c.currentColor1,
							c.currentColor2,
							currentTime/interpolationTime));
					// Color.Lerp clamps t at 1, so the colour holds at currentColor2 during
					// switchDelay. With interpolationTime 1 and switchDelay 0.5, it fades for 1 s,
					// holds for 0.5 s, then swaps and fades back.
					if(currentTime>=interpolationTime+switchDelay){
						Switch ();
					}
			}
		}
	}
	
	public void Switch(){
		currentTime=0;
		foreach (ColorInterpolation c in shaderColors) {
			c.SwitchColors();
		}
		
	}
	
	private void ResetDefaultColor(){
		foreach (ColorInterpolation c in shaderColors) {
			if(targetRenderer.materials[c.materialId].HasProperty(c.colorName)){
				targetRenderer.materials[c.materialId].SetColor(c.colorName,c.color1);
			}
		}
	}
	
	// We create this method to be called with a SendMessage
	private void EnableComponent(){
		enabled=true;
	}
	
	// We create this method to be called with a SendMessage
	private void DisableComponent(){
		enabled=false;
	}
	
	// Alias for Enable component
	private void StartColorPingPong(){
		enabled=true;
	}
	
	// Alias for Disable component
	private void StopColorPingPong(){
		enabled=false;
	}
	
}
