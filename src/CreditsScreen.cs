/*
 * Credits screen whose Back button or the Escape key plays a select sound and returns to whichever
 * screen was shown before.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CreditsScreen : MonoBehaviour {

	

	void Awake(){
		var t = transform.Find("Back");
		t.GetComponent<Button>().onClick.AddListener(OnBackClicked);
	}

	void Update(){
		if (Input.GetKeyDown(KeyCode.Escape)){
			OnBackClicked();
		}
	}

	void OnBackClicked(){
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
		HUDManager.instance.GoToScreen(HUDManager.instance.GetPreviousScreen());
	}
}
