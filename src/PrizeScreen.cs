using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opened from Game Over at 100 tokens or more: the 100 tokens win one character still locked,
/// drawn at random.
/// </summary>
public class PrizeScreen : MonoBehaviour
{
	Text prizeText;

	void Awake()
	{
		prizeText = transform.Find("Text").GetComponent<Text>();
	}

	void OnEnable()
	{
		var locked = new List<int>();
		for (int i = 0; i < CharacterSelection.instance.GetCharacterCount(); i++) {
			if (!GameData.GetCharacterUnlocked(i)) {
				locked.Add(i);
			}
		}

		// Nothing is spent when every character is unlocked already.
		if (locked.Count == 0) {
			prizeText.text = "No prize left: every character is unlocked";
			return;
		}

		int prize = locked[Random.Range(0, locked.Count)];
		GameData.AddTokens(-100);
		GameData.SetCharacterUnlocked(prize);
		GameData.AddPrizeCollected();
		GameData.Save();
		prizeText.text = "You won " + CharacterSelection.instance.GetCharacterName(prize);
	}
}
