/*
 * Switches the view to a second camera placed at target, and back again, drawing a hide button
 * while active. ShowPoi moves camera360 to target, can deactivate the main camera, sends
 * messageOn, masks a menu and can start LoadAndReplaceMaterials, which fills the target's
 * materials with textures from Resources. HidePoi undoes these steps and can start
 * unloadMaterialsCoroutine to clear those textures. The static isUnloadingAsset flag is shared by
 * every instance, so a load waits until any running unload has finished.
 */
using System.Collections;
using UnityEngine;

public class PoiBehaviour : MonoBehaviour
{
    private enum poiState{
        on,
        off,
    }

    public GUISkin skin;

    public int depth;
    public Camera camera360;
    public Transform target;

    public MainMenuSimple overideMainMenu;

    public bool useResourceLoad;
    public string resourcePath = string.Empty;

    public bool disableMainCamera;
    public Camera currentCamera;

    public bool ShowHideButton;
    public SendMessageObject messageOn;
    public SendMessageObject messageOff;

    // GUI
    public TextAnchor anchor;
    public Vector2 anchorOffset;
    public string useStyle = "Button";
    public GUIContent buttonContent = new GUIContent();
    public Vector2 areaSize = new Vector2(100,100);
    private Rect groupRect;
    /// <summary>
    /// Set to off in Start, and changed only by ShowPoi and HidePoi; OnGUI draws nothing while it
    /// is off.
    /// </summary>
    private PoiBehaviour.poiState state;

    /// <summary>
    /// True while LoadAndReplaceMaterials runs, and set back to false on each of its exits.
    /// </summary>
    public bool isLoading;
    public TelletiaUiManager uiManager;
    public LoadingGui loadingUi;

    #region MONOBEHAVIOUR
    void Start()
    {
        state = PoiBehaviour.poiState.off;

        initScreen();
    }

    void OnGUI()
    {
        if (state == PoiBehaviour.poiState.off)
        {
            return;
        }

        if (skin != null)
        {
            GUI.skin = skin;
        }

        GUI.depth = depth;
        
        // Recomputed on every GUI call, so the button follows changes in screen size, anchor or
        // offset.
        initScreen();

        if (ShowHideButton)
        {
            if (uiManager != null)
            {
                uiManager.setUiMatrix();
            }


            // Drawn with the style named by useStyle from the current skin; a click calls HidePoi.
            if (GUI.Button(groupRect, buttonContent, GUI.skin.FindStyle(useStyle)))
            {
                HidePoi();
            }
        }
    }

    #endregion

    #region GUI
    /// <summary>
    /// Puts the left, center or right column at 0, half or full screen width, and the upper, middle
    /// or lower row at 0, half or full height, then adds anchorOffset. UpperRight on an
    /// 800-pixel-wide screen with offset (-110, 10) gives x = 690, y = 10. Screen.width / 2 is
    /// integer division, so a width of 801 gives 400.
    /// </summary>
    private void initScreen()
    {

        if ((anchor == TextAnchor.LowerLeft) || (anchor == TextAnchor.MiddleLeft) || (anchor == TextAnchor.UpperLeft))
        {
            groupRect.x = anchorOffset.x;
        }
        else if ((anchor == TextAnchor.LowerCenter) || (anchor == TextAnchor.MiddleCenter) || (anchor == TextAnchor.UpperCenter))
        {
            groupRect.x = Screen.width / 2 + anchorOffset.x;
        }
        else if ((anchor == TextAnchor.LowerRight) || (anchor == TextAnchor.MiddleRight) || (anchor == TextAnchor.UpperRight))
        {
            groupRect.x = Screen.width + anchorOffset.x;
        }


        if ((anchor == TextAnchor.UpperLeft) || (anchor == TextAnchor.UpperCenter) || (anchor == TextAnchor.UpperRight))
        {
            groupRect.y = anchorOffset.y;
        }
        else if ((anchor == TextAnchor.MiddleLeft) || (anchor == TextAnchor.MiddleCenter) || (anchor == TextAnchor.MiddleRight))
        {
            groupRect.y = Screen.height / 2 + anchorOffset.y;
        }
        else if ((anchor == TextAnchor.LowerLeft) || (anchor == TextAnchor.LowerCenter) || (anchor == TextAnchor.LowerRight))
        {
            groupRect.y = Screen.height + anchorOffset.y;
        }

        groupRect.width = areaSize.x;
        groupRect.height = areaSize.y;
    }
    #endregion
    
    
    /// <summary>
    /// Shared by all instances; true while an unload coroutine runs, so any load coroutine waits
    /// before it touches assets.
    /// </summary>
    static bool isUnloadingAsset = false;


    #region PUBLIC
    public bool isOn
    {
        get
        {
            return (state == PoiBehaviour.poiState.on);
        }
    }

    public void ShowPoi()
    {
        if (camera360 == null) return;

        // Kept so that HidePoi can reactivate the same camera; it is recorded even when
        // disableMainCamera is false.
        currentCamera = Camera.main;

        // Only the position is copied; the 360 camera keeps its own rotation.
        camera360.transform.position = target.position;

        if (currentCamera != null && disableMainCamera)
        {
            currentCamera.gameObject.SetActive(false);
        }

        camera360.gameObject.SetActive(true);
   
        state = PoiBehaviour.poiState.on;

        if (messageOn.target != null)
        {
            messageOn.Send();
        }

        if (overideMainMenu != null)
        {
            overideMainMenu.IsMasked = true;
        }

        if (useResourceLoad)
        {
            StartCoroutine(LoadAndReplaceMaterials());
        }
    }

    public void HidePoi()
    {
        if (camera360 == null) return;

        // Started first because StartCoroutine runs the coroutine up to its first yield at once,
        // so isUnloadingAsset is already true if ShowPoi starts a load right after.
        if (useResourceLoad)
        {
            StartCoroutine(unloadMaterialsCoroutine());
        }

        camera360.gameObject.SetActive(false);

        // Reactivates the camera recorded by ShowPoi, whether or not it was deactivated.
        if (currentCamera != null)
        {
            currentCamera.gameObject.SetActive(true);
        }

        state = PoiBehaviour.poiState.off;

        if (messageOff.target != null)
        {
            messageOff.Send();
        }

        if (overideMainMenu != null)
        {
            overideMainMenu.IsMasked = false;
        }
    }
    #endregion

    #region COROUTINES

    IEnumerator LoadAndReplaceMaterials()
    {
        isLoading = true;

        if (loadingUi != null)
        {
            loadingUi.LoadingBarType = LoadingGui.LoadingGuiType.UndeterminedSoftware;
            loadingUi.enabled = true;

        }

        // Polls once per fixed update until no instance is running an unload.
        while (isUnloadingAsset)
        {
            yield return new WaitForFixedUpdate();
        }

        yield return new WaitForEndOfFrame();

        yield return new WaitForEndOfFrame();

        bool result = true;

        MeshRenderer targetRenderer = target.GetComponent<MeshRenderer>();

        if (targetRenderer == null)
        {
            Debug.Log(name + ": No Renderer found");
            result = false;

            isLoading = false;
            if (loadingUi != null) loadingUi.enabled = false;

            yield break;
        }

        // With no materials it logs and clears the loading state but does not stop; the loop below
        // then does nothing and the state is cleared again at the end.
        if (targetRenderer.materials.Length == 0)
        {
            Debug.Log(name + ": No Materials found");
            result = false;

            isLoading = false;
            if (loadingUi != null) loadingUi.enabled = false;
        }

        // Adds a trailing slash so material names append as entries of the folder; an empty path
        // loads from the Resources root.
        if (resourcePath.Length > 0 && resourcePath[resourcePath.Length - 1] != '/')
        {
            resourcePath += "/";
        }

        foreach (Material m in targetRenderer.materials)
        {
            // Renderer.materials returns instanced copies whose names end in " (Instance)", so the
            // suffix is removed; a material named "Sky (Instance)" with path "Textures/" loads
            // "Textures/Sky".
            Texture tex = Resources.Load(resourcePath + m.name.Replace(" (Instance)", string.Empty), typeof(Texture)) as Texture;

            if (tex == null)
            {
                Debug.Log(name + ": no texture found ->" + resourcePath + "/" + m.name.Replace(" (Instance)", string.Empty));
                result = false;
            }
            else
            {
                m.mainTexture = tex;
            }

        }

        // Frees assets that are no longer referenced after the swap; this operation is not
        // awaited.
        Resources.UnloadUnusedAssets();

        isLoading = false;
        if (loadingUi != null) loadingUi.enabled = false;

        if (!result)
        {
            Debug.Log("Error[" + name + "] while loading " + resourcePath);
        }
    }

    IEnumerator unloadMaterialsCoroutine()
    {
        isUnloadingAsset = true;

        bool result = true;

        MeshRenderer targetRenderer = target.GetComponent<MeshRenderer>();

        if (targetRenderer == null)
        {
            Debug.Log(name + ": No Renderer found");
            result = false;

            isUnloadingAsset = false;
            yield break;
        }

        if (targetRenderer.materials.Length == 0)
        {
            Debug.Log(name + ": No Materials found");
            result = false;
        }

        foreach (Material m in targetRenderer.materials)
        {
            m.mainTexture = null;
        }

        // Clearing mainTexture above drops the references so this call can free the loaded
        // textures, and waiting on it keeps isUnloadingAsset set until the unload completes.
        AsyncOperation op = Resources.UnloadUnusedAssets();
        op.priority = 0;

        yield return op;

        isUnloadingAsset = false;

        if (!result)
        {
            Debug.Log("Error[" + name + "] while loading " + resourcePath);
        }
    }

    /// <summary>
    /// Clears the same textures as unloadMaterialsCoroutine, but without setting the shared flag
    /// and without waiting for the unload to finish.
    /// </summary>
    private void unloadMaterials()
    {
        bool result = true;

        MeshRenderer targetRenderer = target.GetComponent<MeshRenderer>();

        if (targetRenderer == null)
        {
            Debug.Log(name + ": No Renderer found");
            result = false;
        }

        if (targetRenderer.materials.Length == 0)
        {
            Debug.Log(name + ": No Materials found");
            result = false;
        }

        foreach (Material m in targetRenderer.materials)
        {
            m.mainTexture = null;
        }

        AsyncOperation op = Resources.UnloadUnusedAssets();
        op.priority = 0;

        if (!result)
        {
            Debug.Log("Error[" + name + "] while loading " + resourcePath);
        }
    }

    #endregion
}
