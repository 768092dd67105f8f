using UnityEngine;
using System.Collections;

/// <summary>
/// Load scene.
/// </summary>
[AddComponentMenu("Telletia/Loading/Load Scene")]
public class LoadScene : MonoBehaviour
{
	/// <summary>
	/// The name of the scene to load.
	/// </summary>
	public string sceneName;
	/// <summary>
	/// The loading gui.
	/// </summary>
	public LoadingGui loadUi;
	/// <summary>
	/// The async.
	/// </summary>
	private AsyncOperation async;
	/// <summary>
	/// When false, the scene loads synchronously and the frame blocks until it is ready.
	/// </summary>
	public bool useAsyncLoading=true;
	public ThreadPriority loadPriority = ThreadPriority.Normal;
	
	public void Load()
	{
		if(!string.IsNullOrEmpty(sceneName))
		{
			LoadSceneByName(sceneName);	
		}
	}
	
	public void LoadSceneByName (string name){ 
		Debug.Log("Start Loading :"+name);
		if(loadUi!=null){			
			loadUi.LoadingBarType=LoadingGui.LoadingGuiType.UndeterminedSoftware;
			loadUi.displayPercent=false;
			loadUi.loadingInfo="Chargement";
			loadUi.enabled=true;
		}
		// Applied before the coroutine starts so the async load picks up this priority.
		Application.backgroundLoadingPriority = loadPriority;
		StartCoroutine(load(name));
	}
	
	/// <summary>
	/// Load the specified name.
	/// </summary>
	/// <param name='name'>
	/// Name of scene.
	/// </param>
	private IEnumerator load(string name)
	{
		// The one second pause gives the loading screen time to appear before loading begins.
		yield return new WaitForSeconds(1.0F);
		if(useAsyncLoading){	  
			async = Application.LoadLevelAsync(name);
			yield return async;
		}
		else{
			Application.LoadLevel(name);	
		}		
		Debug.Log ("End Loading");	
	}
}
