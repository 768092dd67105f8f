/*
 * Plays a random clip from a named group of sound effects through one AudioSource on this object.
 * FxGroup picks clips and remembers the last one; SoundFxManager finds the group by name and
 * starts the clip after an optional delay.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class FxGroup {
	public string groupName;
	public bool allowPlayTwice = false;
	public List<AudioClip> clips = new List<AudioClip>();
	private AudioClip lastPlayed;
	
	public AudioClip GetClip () {
		AudioClip current;
		do {
			// The integer Random.Range excludes its upper bound, so any index from 0 to Count-1
			// can come up; clips must not be empty.
			current = clips[Random.Range(0, clips.Count)];
		} while (current == lastPlayed && !allowPlayTwice && clips.Count != 1);
		lastPlayed = current;
		return current;
	}
}

public class SoundFxManager : TelletiaManagerTemplate<SoundFxManager> {

	private AudioSource source;
	private bool isInit = false;
	
	public List<FxGroup> Groups = new List<FxGroup>();
	
	void OnEnable () {
		Init();		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void Init () {
		if (isInit) return;
		
		// isInit makes this run once, though OnEnable calls Init on every enable.
		source = NGUITools.AddMissingComponent<AudioSource>(gameObject);
		
		isInit = true;
	}
	
	public void PlayFx (string groupName, float delayed = 0) {
		// With duplicate names the first matching group wins.
		FxGroup group = Groups.Find((FxGroup obj) => {
			return obj.groupName == groupName;
		});
		
		if (group == null) {
			Debug.LogError("Cannot find Group Fx by name "+groupName);
			return;
		}
		// One shared source means a new effect replaces a clip still playing.
		source.clip = group.GetClip();
		source.PlayDelayed(delayed);
	}
}
