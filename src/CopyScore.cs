/*
 * Each time the object is enabled, writes the rounded ScoreManager score into the required
 * UILabel, using zeroPointSuffix for a score of 0 and pointSuffix otherwise.
 */
using UnityEngine;

[RequireComponent(typeof (UILabel))]
public class CopyScore : MonoBehaviour
{
    public string zeroPointSuffix = " POINT !";
    public string pointSuffix = " POINTS !";

    private void OnEnable()
    {
        // find the text label
        UILabel label = GetComponent<UILabel>();

        int score = Mathf.RoundToInt(TelletiaManagerTemplate<ScoreManager>.instance.Score);
        if (score == 0) label.text = "0" +zeroPointSuffix;
        else label.text = score + pointSuffix;
    }
}
