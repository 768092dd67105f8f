using UnityEngine;

//! [Telletia Doc] MonoBehaviour: InertialMouvementUnit  - START -
/*
===========================================================================
-- (Unity Pro) Script Summary --
This tools we used various filters to correct the issues from the sensors of the gyroscope and gives a more realistic orientation of the device in space.

This InertialMouvementUnit is used to give the user's ﬁeld of view an accurate orientation with regards to his environment.
To do so, it relied on the Gyroscope.
The correction to the heading of the gyroscope is performed by using 2 sensors.
First, a 3 axis compass to use as an absolute reference of orientation.
And second, the gravity vector given by the gyroscope to correct the pitch and roll values.

===========================================================================
-- Unity Doc --

NOTE : Since we use the gravity sensors Raw Magnetometer data has to be compensated

Filtering has been applied to sensor values to ensure smooth transitions from one value to another.

 */
//! [Telletia Doc] MonoBehaviour: InertialMouvementUnit  - END -

/*
[Telletia Dev]
    Showing debug info for :
        - device display (resolution and size)
        - debug gyro info
        - debug compass info.
*/
[AddComponentMenu("Telletia/Interactions/Inertial Mouvement Unit")]
public class InertialMouvementUnit : MonoBehaviour 
{
	//! [Telletia Doc] InertialMouvementUnit: gyroCorrectionType - START -
    public enum gyroCorrectionType
    {
        NONE,
        RAW_MAGNETOMETER
    }
	//! [Telletia Doc] InertialMouvementUnit: gyroCorrectionType - END -

    /// <summary>
    /// menu
    /// </summary>
    public float maxAngleCorrection = 45f;
    /// <summary>
    /// Fraction of the remaining gap to the compass target closed each frame by Slerp, so 0.03
    /// covers about 3% per frame.
    /// </summary>
    public float correctionSpeed = 0.03f;

    public bool invertRotation;

    public bool showDebugInfo;

    /// <summary>
    /// Debug
    /// </summary>
    private Vector3 rawMagnetometer;
    private float magHeading;
    private float magTrueHeading;
    private double lastCompassUpdateTime;


    /// <summary>
    /// Android specific settings
    /// </summary>
    public AndroidOrientationSensor androidImu;

    /// <summary>
    /// compass initial data
    /// </summary>
    private Quaternion currentHeading = Quaternion.identity;
    private Quaternion gyroTargetCorrection = Quaternion.identity;
    private Quaternion gyroCorrection = Quaternion.identity;
    private Quaternion old_Output = Quaternion.identity;
    private Vector3 gravity;
    private float filteredAngleError;


    /// <summary>
    ///  accessors
    /// </summary>
    public gyroCorrectionType gCorrection = gyroCorrectionType.RAW_MAGNETOMETER;


    public Transform debugArrow;

    public bool autoDisable; 


#region MONOBEHAVIOUR
    /// <summary>
    /// Evetn : Start
    /// </summary>
    void Start() 
    {
        Debug.LogWarning("This script is only for Unity 4.0.x version please check what you are doing");

        if (Input.gyro != null)
        {
            Input.gyro.enabled = true;
            GyroCorrectionChanged();
            
            Debug.Log("Gyro Activated");
        }

    }

    /// <summary>
    ///  Event : OnEnable
    /// </summary>
    void OnEnable()
    {
        // Gyro and compass are toggled here and in OnDisable only when autoDisable is set;
        // otherwise Start enables them once.
        if (!autoDisable) return;

        if (Input.gyro != null)
        {
            Input.gyro.enabled = true;
            // 0.02 s asks for about 50 gyro updates per second.
            Input.gyro.updateInterval = 0.02f;
            GyroCorrectionChanged();

            Debug.Log("Gyro Activated");
        }
    }

    /// <summary>
    ///  Event : OnDisable
    /// </summary>
    void OnDisable()
    {
        if (!autoDisable) return;

        if (Input.gyro != null)
        {
            Input.gyro.enabled = false;
            DisableCorrectionChanged();

            Debug.Log("Gyro Deactivated");
        }
    }

    public void GyroCorrectionChanged()
    {
        // The compass is turned off first and re-enabled only when a correction mode needs it.
        DisableCorrectionChanged();

        if (gCorrection != gyroCorrectionType.NONE)
        {
            if (Input.compass != null)
            {
                Input.compass.enabled = true;
            }
            else
            {
                // With no compass available the mode falls back to NONE, so the Update switch
                // yields an identity target.
                gCorrection = gyroCorrectionType.NONE;
            }
        }
    }


    /// <summary>
    /// This function is used to disable the compass.
    /// </summary>
    public void DisableCorrectionChanged()
    {
        if (Input.compass != null)
        {
            Input.compass.enabled = false;
        }
    }

    /// <summary>
    /// Event : Update
    /// </summary>
	void Update() 
    {
        if (SystemInfo.supportsGyroscope)
        {
            float screenAngle = 0f;

            switch (Screen.orientation)
            {
                case ScreenOrientation.LandscapeLeft:
                    screenAngle = 0;
                    break;
                case ScreenOrientation.LandscapeRight:
                    screenAngle = 90.0f;
                    break;
                case ScreenOrientation.PortraitUpsideDown:
                    screenAngle = 270.0f;
                    break;
                case ScreenOrientation.Portrait:
                    screenAngle = 180.0f;
                    break;
            }

            // Remaps the gyro attitude into Unity's axes; the outer rotations are fixed, and
            // screenAngle is not used in it.
            Quaternion gyroRotation = 
                Quaternion.Euler(90.0f, 0.0f, 180.0f) * 
                Input.gyro.attitude *
                Quaternion.Euler(0.0f, 0.0f, 180.0f);


            // Heading correction is recomputed only when the compass reports a newer timestamp;
            // between readings the last target is kept and only the easing runs.
            if (lastCompassUpdateTime < Input.compass.timestamp)
            {
                lastCompassUpdateTime = Input.compass.timestamp;

                gravity = Input.gyro.gravity.normalized;
                Vector3 referenceVector = rawMagnetometerCompensated;
                // Removes the gravity part of the magnetic vector, leaving its horizontal
                // projection, so pitch and roll do not tilt the heading.
                Vector3 projectedVector = referenceVector - (Vector3.Dot(gravity, referenceVector) * gravity);

                currentHeading = 
                    Quaternion.Euler(180f, 180f, 0f) * 
                    Quaternion.Inverse(Quaternion.LookRotation(projectedVector, -gravity)) *
                    Quaternion.Euler(0f, 0f, 180f);

                Quaternion targetHeading = Quaternion.identity;

                switch(gCorrection)
                {
                    case gyroCorrectionType.NONE:
                        targetHeading = Quaternion.identity;
                        break;
                    case gyroCorrectionType.RAW_MAGNETOMETER:
                        targetHeading = currentHeading;
                        break;
                }

                // The correction is the rotation that carries the current gyro pose onto the
                // target heading; with NONE the target is identity.
                gyroTargetCorrection = targetHeading * Quaternion.Inverse(gyroRotation);

            }

            // A gap wider than maxAngleCorrection (degrees) is taken at once rather than eased, so
            // a large heading jump does not drift in over many frames.
            if (Quaternion.Angle(gyroCorrection, gyroTargetCorrection) > maxAngleCorrection)
            {
                gyroCorrection = gyroTargetCorrection;
            }
            else
            {
                gyroCorrection = Quaternion.Slerp(gyroCorrection, gyroTargetCorrection, correctionSpeed);
            }
            
            // With NONE the correction is forced to identity after the easing, so the output is
            // the raw gyro pose.
            if (gCorrection == gyroCorrectionType.NONE)
            {
                gyroCorrection = Quaternion.identity;
            } 

            if (debugArrow != null)
            {
                debugArrow.rotation = gyroTargetCorrection;
            }
                
            if (invertRotation)
            {
                transform.localRotation = Quaternion.Inverse(gyroCorrection * gyroRotation);
            }
            else
            {
                transform.localRotation = gyroCorrection * gyroRotation;
            }
        }
        else if(androidImu != null)
        {
            Vector3 orientation = new Vector3();

            if (androidImu.getOrientation(ref orientation))
            {
                Quaternion sensorRotation = Quaternion.Euler(orientation) * Quaternion.Euler(90f, 0.0f, 0.0f);
                
                if (invertRotation)
                {
                    transform.localRotation = Quaternion.Inverse(ProcessFilter(sensorRotation));
                }
                else
                {
                    transform.localRotation = ProcessFilter(sensorRotation);
                }         
            }
        }

        // Cached only for the debug GUI.
        if (Input.compass != null)
        {
            rawMagnetometer = Input.compass.rawVector;
            magHeading = Input.compass.magneticHeading;
            magTrueHeading = Input.compass.trueHeading;
        }
	}
#endregion

    // Compensate the Compass rawVector using the device's rotation.
    Vector3 rawMagnetometerCompensated
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // Devices whose diagonal is over 6 inches use a different axis remap per
                // orientation than smaller ones; the raw vector is returned unchanged off Android
                // or for unlisted orientations.
                if (GetScreenSize() > 6f)
                {
                    if (Screen.orientation == ScreenOrientation.PortraitUpsideDown)
                    {
                        return new Vector3(Input.compass.rawVector.y, -Input.compass.rawVector.x, -Input.compass.rawVector.z);
                    }
                    else if (Screen.orientation == ScreenOrientation.Portrait)
                    {
                        return new Vector3(-Input.compass.rawVector.y, Input.compass.rawVector.x, -Input.compass.rawVector.z);
                    }
                    else if (Screen.orientation == ScreenOrientation.LandscapeRight)
                    {
                        return new Vector3(Input.compass.rawVector.x, -Input.compass.rawVector.y, -Input.compass.rawVector.z);
                    }
                    else if (Screen.orientation == ScreenOrientation.LandscapeLeft)
                    {
                        return new Vector3(-Input.compass.rawVector.x, -Input.compass.rawVector.y, -Input.compass.rawVector.z);
                    }
                }
                else
                {
                    if (Screen.orientation == ScreenOrientation.LandscapeLeft)
                    {
                        return new Vector3(Input.compass.rawVector.y, -Input.compass.rawVector.x, -Input.compass.rawVector.z);
                    }
                    else if (Screen.orientation == ScreenOrientation.LandscapeRight)
                    {
                        return new Vector3(-Input.compass.rawVector.y, Input.compass.rawVector.x, -Input.compass.rawVector.z);
                    }
                    else if (Screen.orientation == ScreenOrientation.PortraitUpsideDown)
                    {
                        return new Vector3(Input.compass.rawVector.x, -Input.compass.rawVector.y, -Input.compass.rawVector.z);
                    }
                    else if (Screen.orientation == ScreenOrientation.Portrait)
                    {
                        return new Vector3(-Input.compass.rawVector.x, -Input.compass.rawVector.y, -Input.compass.rawVector.z);
                    }
                }
            }

            return Input.compass.rawVector;
        }
    }
    

    #region filters

    /// <summary>
    /// This function is used to enhanched the input movement of the device to prevent flickering while in use,
    /// You can control the fixed filter using Ko,Kiir1,Ka.
    /// </summary>
    /// <param name="inputRot">Quaternion on the source axis</param>
    /// <param name="Kiir1">Quaternion prevision</param>
    /// <param name="Ka">Antinoise rration factor</param>
    /// <param name="Ko">Object Mouvement Factor</param>
    /// <returns>processed/filtered Quaternion</returns>
    private Quaternion ProcessFilter(Quaternion inputRot, float Kiir1,float Ka,float Ko)
    {
        // Adaptive low-pass: the angle between input and last output is smoothed with weight
        // Kiir1, then factor = (error / Ka)^Ko. With the defaults, a 15 degree smoothed error
        // gives factor 1 and the output jumps to the input, while 7.5 degrees gives 0.25, so small
        // jitter is damped strongly.
        float angleError = Quaternion.Angle(inputRot, old_Output);
        filteredAngleError =  Kiir1 * angleError + (1.0f - Kiir1) * filteredAngleError;
        // Slerp clamps factors above 1, so large errors follow the input directly.
        float factor = Mathf.Pow(filteredAngleError / Ka, Ko);

        old_Output = Quaternion.Slerp(old_Output, inputRot, factor);
        return old_Output;
    }
    private Quaternion ProcessFilter(Quaternion inputRot)
    {
        return ProcessFilter(inputRot, 0.5f, 15.0f, 2.0f);
    }

    #endregion


#region debug

    /// <summary>
    /// Debug GUI
    /// </summary>
    void OnGUI()
    {
        if (showDebugInfo)
        {
            GUILayout.BeginArea(new Rect(0, 0, 500, 600));
            GUILayout.BeginVertical();

            GUILayout.Label("Screen Dpi : " + Screen.dpi + " Resolution :" + Screen.width + "," + Screen.height + " Size :" + GetScreenSize());

            if (!SystemInfo.supportsGyroscope)
            {
                GUILayout.Label("No Gyro Available");
            }

            GUILayout.Label("Rotation : " + transform.rotation.eulerAngles);
            GUILayout.Label("Compass : " + rawMagnetometer);
            GUILayout.Label("Gravity : " + gravity);
            GUILayout.Label("Current Heading : " + currentHeading.eulerAngles);
            GUILayout.Label("Heading : " + magHeading);
            GUILayout.Label("true Heading : " + magTrueHeading);
            GUILayout.Label("Gyro Target Correction :" + gyroTargetCorrection.eulerAngles);
            GUILayout.Label("Gyro Correction :" + gyroCorrection.eulerAngles);

            GUILayout.Space(30f);
            GUILayout.Label("Current Mode :" + gCorrection);

            if (GUILayout.Button("None"))
            {
                gCorrection = gyroCorrectionType.NONE;
                GyroCorrectionChanged();
            }
            if (GUILayout.Button("Raw Mag"))
            {
                gCorrection = gyroCorrectionType.RAW_MAGNETOMETER;
                GyroCorrectionChanged();
            }

            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
    }

    /// <summary>
    /// Get the scree size in inch
    /// </summary>
    /// <returns>Screen size in inch (based on Screen.Dpi)</returns>
    private float GetScreenSize()
    {
        // Diagonal in pixels divided by dpi gives inches, for example 1920x1080 at 440 dpi gives
        // about 5.0.
        return new Vector2(Screen.width, Screen.height).magnitude / Screen.dpi; 
    }
    #endregion
}
