/*
 * Runs the same ping-pong colour animation as ColorPingPong on every renderer in targetRenderers,
 * using one shared timer and one set of ColorInterpolation entries. For a given entry, every
 * renderer gets the same colour at the same time.
 */
using UnityEngine;

[AddComponentMenu("Telletia/Render/Color Ping Pong Multi")]
public class ColorPingPongMulti : MonoBehaviour {
	
	public Renderer[] targetRenderers;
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
			foreach(Renderer r in targetRenderers){
				r.materials[c.materialId].SetColor(c.colorName,c.color1);
			}
		}
	}
	
	// Load initial color from material
	void Start(){
		foreach (ColorInterpolation c in shaderColors) {
			// Each renderer that has the property overwrites color1 in turn, so the last one in
			// the array supplies the starting colour for all of them.
			foreach(Renderer r in targetRenderers){
				if(r.materials[c.materialId].HasProperty(c.colorName)){
					c.color1 = r.materials[c.materialId].GetColor(c.colorName);
					c.Init();
				}
			}
		}
	}
	
	void Update () {
		currentTime+=Time.deltaTime;
		
		foreach (ColorInterpolation c in shaderColors) {
			foreach(Renderer r in targetRenderers){
				// An entry's colours are shared, so all renderers get the same lerped value;
				// materialId must index a material on every renderer in the array.
				if(c.active && r.materials[c.materialId].HasProperty(c.colorName)){
						r.materials[c.materialId].SetColor(
							c.colorName,
							Color.Lerp(
								c.currentColor1,
								c.currentColor2,
								currentTime/interpolationTime));
						// Switch also resets currentTime, so renderers and entries processed later
						// in the same frame already start the reversed pass at t 0.
						if(currentTime>=interpolationTime+switchDelay){
							Switch ();
						}
				}
			}
		}
	}
	
	/// <summary>
	/// Public, so outside code can reverse the direction early; the timer restarts for all entries.
	/// </summary>
	public void Switch(){
		currentTime=0;
		foreach (ColorInterpolation c in shaderColors) {
			c.SwitchColors();
		}
		
	}
	
	private void ResetDefaultColor(){
		foreach (ColorInterpolation c in shaderColors) {
			foreach(Renderer r in targetRenderers){
				if(r.materials[c.materialId].HasProperty(c.colorName)){
					r.materials[c.materialId].SetColor(c.colorName,c.color1);
				}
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
