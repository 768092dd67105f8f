/*
 * Keeps targetTransform on currentFollowPoint every frame and, on request, moves it to another
 * point over lerpTime seconds. LerpToPoint sets isLerping, which stops Update from snapping while
 * the coroutine interpolates. The coroutine then makes the new point the one to follow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CurveLerpBehaviour : MonoBehaviour
{
    public Transform targetTransform;
    public Transform currentFollowPoint;
    public List<Transform> points = new List<Transform>();
    public float lerpTime = 0.3f;

    private bool isLerping;

    // Use this for initialization
    private void Start()
    {
        if (targetTransform == null)
        {
            Debug.LogError("CurveLerpBehaviour => Target transform not set");
            enabled = false;
            return;
        }
        // With at least three points, the third one (index 2) is followed from the start.
        if (points.Count > 2)
        {
            Debug.Log(points[2].name);
            currentFollowPoint = points[2];
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (isLerping || currentFollowPoint == null)
        {
            return;
        }
        targetTransform.position = currentFollowPoint.position;
        targetTransform.rotation = currentFollowPoint.rotation;
    }

    public void LerpToPoint(string pointName)
    {
        Transform foundPoint = points.Find(obj => obj.name == pointName);
        if (foundPoint == null)
        {
            Debug.LogError("CurveLerpBehaviour => Point to lerp not found : + " + pointName);
            return;
        }

        LerpToPoint(foundPoint);
    }

    public void LerpToPoint(Transform pointToLerp)
    {
        if (currentFollowPoint == pointToLerp)
        {
            return;
        }
        isLerping = true;
        if (currentFollowPoint == null)
        {
            // With nothing followed yet, the target's own transform becomes the start of the move.
            currentFollowPoint = targetTransform;
        }
        // Cancels any move still running; the new one starts from currentFollowPoint, which only
        // changes once a move completes.
        StopAllCoroutines();
        StartCoroutine(LerpToPointCoroutine(pointToLerp));
    }

    private IEnumerator LerpToPointCoroutine(Transform pointToLerp)
    {
        Transform previousTr = currentFollowPoint;
        float startTime = Time.time;
        float r = 0;
        while (r < 1)
        {
            // Example: with lerpTime 0.3, after 0.15 seconds r is 0.5; r can pass 1 on the last
            // frame, but both Slerp calls clamp it to 1.
            r = (Time.time - startTime)/lerpTime;
            targetTransform.position = Vector3.Slerp(previousTr.position, pointToLerp.position, r);
            targetTransform.rotation = Quaternion.Slerp(previousTr.rotation, pointToLerp.rotation, r);
            yield return new WaitForEndOfFrame();
        }

        currentFollowPoint = pointToLerp;
        isLerping = false;
    }
}
