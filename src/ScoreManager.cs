/*
 * Holds the running score and shows it on an NGUI label that closes a fraction of the gap to the
 * true value each frame. Add raises the score at once and sends a fading "+N" label from
 * fromTarget to the score label; the share methods put the current score into the Facebook or
 * Twitter message.
 */
using UnityEngine;

public class ScoreManager : TelletiaManagerTemplate<ScoreManager> {

	public UILabel _scoreUI;
	public Transform parentScore, fromTarget;
	public GameObject plusScorePrefab;
	
	private int _score, _displayScore;
	public TextAsset shareMsgFacebook;
	public TextAsset shareMsgTwitter;
	
	public FaceBookShare FbShare;
	public TwitterShare TwShare;
	
	public float speed = 0.3f;
	public float tweenTime = 3f;

	public int Score {
		get { return _score; }
		set { _score = value; }
	}
	
	void Awake () {
		// We need a score counter/label
		if (_scoreUI == null) {
			// Adds a UILabel when none is assigned, so Update and Reset always have one to write.
			_scoreUI = gameObject.AddComponent(typeof(UILabel)) as UILabel;
		}
		
		base.Awake();
	}
	
	void Update(){
		// A negative score is treated as a reset to zero.
		if (_score < 0) Reset();
		if (_score != _displayScore) {
			float dif = _score - _displayScore;
			// Moves by speed times the remaining gap, rounded away from zero so each step is at
			// least 1: from 0 to 100 with speed 0.3 the label shows 30, 51, 66 and so on up to
			// 100; speed must be above 0 or it never moves.
			_displayScore += dif > 0 ? Mathf.CeilToInt(dif * speed) : Mathf.FloorToInt(dif * speed);
			_scoreUI.text = _displayScore.ToString();
		}
	}
	
	public void Add (int p_i_score) {
		Add(p_i_score, string.Empty);
	}
	
	public void Add (int p_i_score, string text) {
		Score += p_i_score;
		
		// Add(50, "Combo") gives "+50\nCombo"; with no text just "+50".
		string plusText = string.IsNullOrEmpty(text) ? string.Empty : "\n"+text;
		GameObject labelObj = Instantiate(plusScorePrefab, plusScorePrefab.transform.position, Quaternion.identity) as GameObject;
		labelObj.transform.parent = parentScore;
		labelObj.transform.localScale = Vector3.one;
		labelObj.transform.position = fromTarget.position;

		TweenTransform.Begin(labelObj, tweenTime, _scoreUI.transform);
		TweenAlpha.Begin(labelObj, tweenTime, 0);
		labelObj.GetComponent<UILabel>().text = "+" + p_i_score + plusText;
		// Destroyed one second after the tween and fade end, e.g. at 4 s with the default
		// tweenTime of 3.
		Destroy(labelObj, tweenTime+1);
	}

	public void Reset () {
		Score = 0;
		_scoreUI.text = Score.ToString();
	}
	
	public void ShareFacebook () {
		if (FbShare != null) {
			// Every "%%%" in the message becomes the true score, not the counter's shown value.
			FbShare.ShareText(shareMsgFacebook.text.Replace("%%%", Score.ToString()));	
		}
	}
	
	public void ShareTwitter () {
		if (TwShare != null) {
			TwShare.ShareText(shareMsgTwitter.text.Replace("%%%", Score.ToString()));	
		}
	}
}
