/*
 * Holds the list of tricks and plays the chosen one on an Animator, scoring it and draining the
 * speed bar. PlayTricks records a player's choice only while m_b_TrickChoiceActive is set and
 * nothing has been chosen yet. StartTricks then clears the flag and falls back to the game's
 * default trick if no choice was made. It sets that trick's Animator bool, scores it and plays its
 * effects. ResetCurrentTricks must run before another choice can be accepted.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable()]
public class TricksItem {
	public string animationName;
	public int m_i_TricksPoint;
	public string m_s_TricksName;
	public PlayerEffect[] effects;
}
		
public class TricksBehaviour : MonoBehaviour {

	public PELSADEX_GameBehaviour_ART m_GameBehaviour;
	public Animator targetPlayer;
	public List<TricksItem> tricks = new List<TricksItem>();
	private string m_s_CurrentTricksName = string.Empty;
	
	private TricksItem currentTricks;
	public bool m_b_TrickChoiceActive = false;
	
	public bool IsPlayingTricks
	{
		get
		{
			return currentTricks != null;
		}
	}
	
	public void StartTricks()
	{
		m_b_TrickChoiceActive = false;
		
		//歩きのアニメ―ションが立ち止まるアニメーションを入ってきたのは
		//次のよう防ぐために全て止める
		ResetAnimatorBool();
		
		//リサイクルを許さないものはデフォルトのアクションになる
		if (m_s_CurrentTricksName == string.Empty)
		{
			// Both the default trick and a chosen trick are found by animationName, which is also
			// the name of the Animator bool that gets set.
			m_s_CurrentTricksName = m_GameBehaviour.GetDefaultTrick();
			
			currentTricks = tricks.Find(delegate(TricksItem obj) {
				return obj.animationName == m_s_CurrentTricksName;
			});
			
			if (currentTricks == null) 
			{ 
				Debug.LogError("Cannot find a trick with the name " + m_s_CurrentTricksName); 
				return;
			}
		}
		
		//Start the final animation of the corresponding button
		targetPlayer.SetBool(m_s_CurrentTricksName, true);

		if (currentTricks.m_i_TricksPoint != 0)
		{
			//Animatorで泊まらせると歩くが動き続けるのは下記のコードで処理する
			ScoreManager.instance.Add(currentTricks.m_i_TricksPoint, currentTricks.m_s_TricksName);
			SoundFxManager.instance.PlayFx("Bonus", 0f);
		}
		
		//オートトリックの場合、アップグレードのバーを使いすぎのは正常
		float buttonSpeed = 0;
		
		if (m_s_CurrentTricksName != m_GameBehaviour.defaultTrick
		    && m_s_CurrentTricksName != m_GameBehaviour.defaultTrick2) 
		{
			// Uses integer division on the points: 30 points gives 0.02 * (3 - 1) = 0.04 plus
			// speedButtonIncrement, and under 10 points gives -0.02 plus the increment. The two
			// default tricks cost nothing.
			buttonSpeed = 0.02f * (currentTricks.m_i_TricksPoint / 10 - 1) + m_GameBehaviour.speedButtonIncrement;
		}
		
		m_GameBehaviour.speedBar.value -= buttonSpeed;
		
		if (currentTricks.effects.Length == 0) return;
		
		foreach (var effect in currentTricks.effects) {
			effect.PlayEffectForward();
		}
	}
	
	public bool PlayTricks(string name)
	{
		// The first accepted choice wins, and later clicks are only logged until
		// ResetCurrentTricks clears the name.
		if (m_b_TrickChoiceActive && m_s_CurrentTricksName == string.Empty)
		{
			if (tricks.Exists(delegate(TricksItem obj) {
					return obj.animationName == name;
				}))
			{
				m_s_CurrentTricksName = name;
				
				currentTricks = tricks.Find(delegate(TricksItem obj) {
					return obj.animationName == name;
				});
			
				if (currentTricks == null) 
				{ 
					Debug.LogError("Cannot find a trick with the name " + name); 
					return false;
				}
			}
			else
			{
				Debug.Log("Trick's name doesn't exist : " + name);
			}
		}
		else
		{
			Debug.Log("Trick choice active : " + m_b_TrickChoiceActive
			          + " & Current Trick name : " + m_s_CurrentTricksName);
		}
		
		return true;
	}
	
	public void ResetAnimatorBool()
	{
		foreach (var trick in tricks) {
			targetPlayer.SetBool(trick.animationName, false);
		}
	}
	
	public void ResetCurrentTricks()
	{
		currentTricks = null;
		m_s_CurrentTricksName = string.Empty;
	}
	
	public TricksItem CurrentTricks
	{
		get
		{
			return currentTricks;
		}
	}
}
