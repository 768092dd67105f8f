/*
 * Fetches Vuforia's projection matrix for the device camera and applies it to another Unity
 * camera, scaled to the Vuforia viewport. CopyArCam starts CopyArCamCoroutine, which on device may
 * first run GetCalibrationMatrixCoroutine to fill mat, retrying once per frame up to maxTry times
 * until the result is non-zero. A zero mat means no calibration, and then only the field of view
 * is copied. mat persists between calls, so while reloadFromMemory is set, later copies reuse it
 * without querying Vuforia.
 */
using UnityEngine;
using System.Collections;

public class VuforiaCameraCalibration : MonoBehaviour {

	public QCARBehaviour qcar;
	public bool autoLoadOnStart;
	public bool storeCalibrationMatrix = true;
	public bool reloadFromMemory = true;
	public int maxTry =10;
	/// <summary>
	/// Matrix4x4.zero is the marker for no calibration everywhere in this class.
	/// </summary>
	private Matrix4x4 mat = Matrix4x4.zero;
	
	
	// Use this for initialization
	void Start () {
		
		
		mat = Matrix4x4.zero;
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	// Get Projection Matrix from the AR camera
	IEnumerator GetCalibrationMatrixCoroutine(Camera cam) {
        
        Debug.Log("Starting Coroutine GetCalibrationMatrixCoroutine");

		// If qcar is not active we need to enable it, else projectionMatrix will be zero
		bool disableQCARWhenDone = false;
		// If Vuforia's object is inactive, it is switched on for the query and switched off again
		// at the end.
		if(!qcar.gameObject.activeSelf){
			disableQCARWhenDone=true;
			Debug.Log("QCARBehaviour wasn't active, activating camera");
			qcar.gameObject.SetActive(true);
			yield return new WaitForEndOfFrame();
		}
		
		
		// maxTry bounds the wait; with maxTry 0 no query is made and mat keeps its previous value.
		for(int idx=0;idx<maxTry;++idx){
			
				Debug.Log("Trying to retrieve projection matrix "+(idx+1));
            
				// Retrieve Projection Matrix                    
				mat = QCARUnity.GetProjectionGL (cam.nearClipPlane,cam.farClipPlane,Screen.orientation);
				
				// Wait a frame since mat is retrive in openGL
				yield return new WaitForEndOfFrame();

				if(!mat.Equals(Matrix4x4.zero))
				{
					Debug.Log("Get Projection Matrix !!!");
					break;
				}


		}
		
		// After a failed run mat stays zero, so CopyArCamCoroutine falls back to copying the field
		// of view.
		if(mat.Equals(Matrix4x4.zero))
		{
			Debug.LogError("Failed to get Projection Matrix");
		}
		
		Debug.Log("Matrix is :" + mat);

		if(disableQCARWhenDone){
			disableQCARWhenDone=false;
			Debug.Log("Disable QCARBehaviour");
			qcar.gameObject.SetActive(false);
			yield return new WaitForEndOfFrame();
		}
	}
	
	
	// Copy the current Projection Matrix of the AR camera to the local camera
	public void CopyArCam(Camera cam){
		
		
		if(qcar == null){
			Debug.Log("QCAR is not set");
			return;
		}
	
		
		StartCoroutine(CopyArCamCoroutine(cam));

	}
	
	public IEnumerator CopyArCamCoroutine(Camera cam){
		Debug.Log("Copying Ar Camera");
		// mat is only ever filled by the query below, so the editor always takes the field-of-view
		// fallback.
		if(!Application.isEditor)
		{
			if(!reloadFromMemory || mat.Equals(Matrix4x4.zero))
			{
				yield return StartCoroutine(GetCalibrationMatrixCoroutine(cam));	
			}
		}
		
		
		// Check if we have a configured projection matrix or not
		if(mat.Equals(Matrix4x4.zero))
		{
			// We don't have any projection matrix, so copy the vuforia camera projection instead
			cam.fov = qcar.camera.fov;
			
		}
		else
		{
			Rect viewPort = qcar.GetViewportRectangle();
			Debug.Log("ViewPort is :"+viewPort);
			
			// Adjust projection Matrix with scale
			Matrix4x4 adjustedMat = new Matrix4x4();
			// Matrix4x4 is a struct, so this copies it; mat stays unscaled and repeated calls do
			// not compound the scale.
			adjustedMat = mat;
			// I Know that this not the right way to fix the projection matrix
			
			float xScale =0;
			float yScale =0;
			
			
			// For example, a viewport 1280 wide on a 1024-wide screen gives xScale 1.25, so
			// element 0 (m00) is multiplied by 1.25. Element 5 (m11) is scaled the same way for
			// height, and equal sizes leave both elements untouched.
			if(viewPort.width != Screen.width)
			{				
				xScale = viewPort.width/Screen.width;
				adjustedMat[0] *= xScale;
			}
					
			if(viewPort.height!= Screen.height)
			{								
				yScale = viewPort.height/Screen.height;
				adjustedMat[5] *= yScale;	
			}
			Debug.Log("adjusted Matrix is :"+adjustedMat);
			
			// Apply Matrix
			cam.projectionMatrix = adjustedMat;
		}
	}
}
