/*
 * Spawns a floating bonus label under parentScore, tweens it from parentScore to tweenTarget and
 * destroys it after the tween.
 */
using UnityEngine;

public class ScoreLabelManager : TelletiaManagerTemplate<ScoreLabelManager> {

	public Transform parentScore, tweenTarget;
	public GameObject scoreInfoPrefab;
	public float speed = 0.3f;
	
	public void ShowBonusLabel () {
		GameObject labelObj = Instantiate(scoreInfoPrefab, parentScore.position, Quaternion.identity) as GameObject;
		labelObj.transform.parent = parentScore;
		labelObj.transform.localScale = Vector3.one;

		TweenTransform.Begin(labelObj, speed, parentScore, tweenTarget);
		// Destroyed one second after the tween ends, e.g. at 1.3 s with speed 0.3.
		Destroy(labelObj, speed + 1);
	}
	
	public void ShowBonusLabel (string newText) {
		GameObject labelObj = Instantiate(scoreInfoPrefab, parentScore.position, Quaternion.identity) as GameObject;
		labelObj.transform.parent = parentScore;
		labelObj.transform.localScale = Vector3.one;

		// This overload ignores speed: a fixed one-second tween, custom text, removal after two
		// seconds.
		TweenTransform.Begin(labelObj, 1, parentScore, tweenTarget);
		labelObj.GetComponent<UILabel>().text = newText;
		Destroy(labelObj, 2);
	}	
}
