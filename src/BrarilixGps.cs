/*
 * Polls the device location service and, each time a fresh fix arrives, asks brarilixApi for
 * offers near that position, then shows a native alert when offers first appear or their count
 * changes. StartGPS launches a coroutine that starts Input.location and waits while it
 * initializes. It then either shows an error window or schedules UpdateGps with InvokeRepeating.
 * UpdateGps and SearchResultCoroutine share searchInProgress, so only one lookup runs at a time,
 * and StopGps or OnDisable clear it and cancel the repeat. OnGUI can draw the raw location data
 * for debugging, and small serializable data classes follow the component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BrarilixGps : MonoBehaviour
{
    public BrarilixAPI brarilixApi;
    /// <summary>
    /// Used as the accuracy requested from Input.location.Start, and also floored to an int as the
    /// third argument of GetOfferByLocation.
    /// </summary>
    public float desiredAccuracyInMeters = 10;
    public float updateDistanceInMeters = 10;
    /// <summary>
    /// Seconds between UpdateGps calls once the first call has run, 30 seconds after a successful
    /// start.
    /// </summary>
    public float updateRate = 60;
    public bool autoStart;

    public bool showDebugInfo;
    public TelletiaUiManager uiManager;
    public TelletiaUiRect area;

    public TextAsset windowErrorTitle;
    public TextAsset windowWarningTitle;
    public TextAsset serviceErrorMessage;
    public TextAsset timeoutErrorMessage;

    /// <summary>
    /// True from the moment a lookup is sent until SearchResultCoroutine finishes; while set,
    /// UpdateGps sends nothing.
    /// </summary>
    private bool searchInProgress;
    /// <summary>
    /// Snapshot of brarilixApi.res taken just before a lookup, compared with res once the lookup is
    /// done.
    /// </summary>
    private BrarilixSearchResult oldSearchResult;
    public string brarilixLoginWebsite;

    public TextAsset newOfferMessage;
    public Vector2 messageWindowSize = new Vector2(400, 150);

    // Use this for initialization
    private void Start()
    {
    }

    private void OnEnable()
    {
        if (autoStart)
        {
            StartGPS();
        }
    }

    public void StartGPS()
    {
        // Cleared here so a lookup left pending by an earlier run cannot block the new one.
        searchInProgress = false;
        StartCoroutine(StartGPScoroutine());
    }

    /// <summary>
    /// Starts at -1 so the first fix, whatever its timestamp, counts as new.
    /// </summary>
    private double lastTimeUpdate = -1f;

    private IEnumerator StartGPScoroutine()
    {
        Debug.Log("Starting Gps");
        lastTimeUpdate = -1;

        // Starts the location service.

        Input.location.Start(desiredAccuracyInMeters, updateDistanceInMeters);

        // Waits until the location service is initialized
        while (Input.location.status == LocationServiceStatus.Initializing)
        {
            // Polls once a second, with no upper limit, for as long as the status stays
            // Initializing.
            yield return new WaitForSeconds(1);
        }

        // If the connection failed this cancels location service use.
        if (Input.location.status == LocationServiceStatus.Failed ||
            Input.location.status == LocationServiceStatus.Stopped || !Input.location.isEnabledByUser)
        {
            // Any window with id 100 is removed before a new one is created under the same id.
            MyGuiWindowManager.instance.removeWindow(100);
            MyGuiWindowManager.instance.createMessageWindow(100, messageWindowSize, windowErrorTitle.text, serviceErrorMessage.text, MyGuiWindowManager.WindowType.okBtn);
            print("User denied access to device location");
        }
        else
        {
            // The method is named by string here, and CancelInvoke in StopGps and OnDisable uses
            // the same string.
            InvokeRepeating("UpdateGps", 30, updateRate);
        }
        Debug.Log("Gps start coroutine done : " + Input.location.status);
    }

    private void OnDisable()
    {
        StopGps();
        CancelInvoke("UpdateGps");
        searchInProgress = false;
    }

    public void StopGps()
    {
        Input.location.Stop();
        CancelInvoke("UpdateGps");
        searchInProgress = false;
    }

    private void UpdateGps()
    {
        // A lookup is already waiting for its result, so this tick is skipped.
        if (searchInProgress)
            return;
        // Check if the service is running
        if (Input.location.status == LocationServiceStatus.Running)
        {
            // Access the location data
            LocationInfo currentLocation = Input.location.lastData;

            // An unchanged timestamp means the service has no newer fix, so no lookup is sent for
            // the same position twice.
            if (lastTimeUpdate < currentLocation.timestamp)
            {
                Debug.Log("New Location Found");
                lastTimeUpdate = currentLocation.timestamp;
                searchInProgress = true;
                // Taken before the request so the coroutine can compare the old result with
                // whatever res holds afterwards.
                oldSearchResult = brarilixApi.res;
                brarilixApi.GetOfferByLocation(currentLocation.latitude, currentLocation.longitude, Mathf.FloorToInt(desiredAccuracyInMeters));
                StartCoroutine(SearchResultCoroutine());
            }
        }
    }

    private IEnumerator SearchResultCoroutine()
    {
        Debug.Log("Waiting for results");
        // Ends when the API reports searchDone, or when StopGps or OnDisable clear
        // searchInProgress; in the latter case the comparison below is skipped.
        while (searchInProgress && !brarilixApi.searchDone)
        {
            yield return new WaitForSeconds(1);
        }

        Debug.Log("Result ready");

        if (searchInProgress && brarilixApi.searchDone)
        {
            Debug.Log("Checking brarilix new value");
            // Example: no earlier result and 3 offers now gives an alert; 2 before and 3 now also
            // gives one; 2 and 2 gives none, even if the offers differ.
            if (oldSearchResult == null &&
                brarilixApi.res != null && brarilixApi.res.data.Count > 0)
            {
                // The handler is subscribed just before the alert and removes itself on the first
                // button click.
                iOSEtceteraManager.alertButtonClickedEvent += HandleIOSEtceteraManageralertButtonClickedEvent;
                Etcetera.ShowAlert("Avantages", newOfferMessage.text, "Ok", "Non Merci");
            }

            if (oldSearchResult != null &&
                brarilixApi.res != null && brarilixApi.res.data.Count != oldSearchResult.data.Count)
            {
                iOSEtceteraManager.alertButtonClickedEvent += HandleIOSEtceteraManageralertButtonClickedEvent;
                Etcetera.ShowAlert("Avantages", newOfferMessage.text, "Ok", "Non Merci");
            }
        }

        // Cleared in every case so the next UpdateGps tick can send a new lookup.
        searchInProgress = false;
    }

    void HandleIOSEtceteraManageralertButtonClickedEvent(string button)
    {
        iOSEtceteraManager.alertButtonClickedEvent -= HandleIOSEtceteraManageralertButtonClickedEvent;
        // Only the "Ok" button opens the login site; any other button only unsubscribes.
        if (!string.IsNullOrEmpty(button) && button == "Ok") Application.OpenURL(brarilixLoginWebsite);
    }

    private void OnGUI()
    {
        if (showDebugInfo)
        {
            if (uiManager != null)
            {
                // Called before any GUILayout call so it takes effect on the drawing below.
                uiManager.setUiMatrix();
            }
            // area is read whenever showDebugInfo is true, so it must be assigned in that case.
            GUILayout.BeginArea(area.uiRect);
            GUILayout.BeginVertical();

            if (Input.location.status == LocationServiceStatus.Running)
            {
                LocationInfo currentLocation = Input.location.lastData;
                GUILayout.Label("GPS state  OK : \n" +
                                "Latitude " + currentLocation.latitude +
                                " : Longitude " + currentLocation.longitude +
                                "\nAltitude " + currentLocation.altitude +
                                "\nHAccuracy " + currentLocation.horizontalAccuracy +
                                "\nVAccuracy " + currentLocation.verticalAccuracy);
            }
            else
            {
                GUILayout.Label("GPS state   not OK : ");
            }
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
    }



}

/// <summary>
/// The classes below hold only public fields and are marked Serializable so a serializer can fill
/// them by field name.
/// </summary>
[Serializable]
public class BrarilixObject
{
    public BrarilixDeal zero;
    public int nb;
    public bool national;
}

[Serializable]
public class BrarilixShop
{
    public string id;
    public string name;
    public bool is_web;
    public BrarilixBrand brand;
    public BrarilixCity city;
}


[Serializable]
public class BrarilixBrand
{
    public BrarilixThumb thumb;
}

[Serializable]
public class BrarilixThumb
{
    public string square60;
    public string square120;
}

[Serializable]
public class BrarilixCity
{
    public string name;
}

[Serializable]
public class BrarilixCategory
{
    public string short_name;
}
