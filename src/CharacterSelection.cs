/*
 * Holds the list of characters, each with its prefab and background, and activates the saved one
 * at start. On selection it swaps prefabs, updates the background and moves the beam onto the new
 * player's firing point.
 */
using UnityEngine;

[System.Serializable]
public class CharacterInfo
{
	public string name;
	public GameObject prefab;
	public Sprite background;
}

public class CharacterSelection : MonoBehaviour {

	public static CharacterSelection instance;

	public CharacterInfo[] chars;

	int characterIndex;

	public int GetCurrent()
	{
		return characterIndex;
	}

	public string GetCharacterName(int index)
	{
		return chars[index].name;
	}

	public int GetCharacterCount()
	{
		return chars.Length;
	}

	void Awake () 
	{
		instance = this;
		characterIndex = GameData.GetCharacter();
		chars[characterIndex].prefab.SetActive(true);
	}

	public void SelectNextCharacter()
	{
		// Wraps around: with three characters, next from 2 gives 0, and previous from 0 gives 2.
		int newIndex = characterIndex + 1 < chars.Length ? characterIndex + 1 : 0;
		SelectIndexedCharacter(newIndex);
	}

	public void SelectPreviousCharacter()
	{
		int newIndex = characterIndex > 0 ? characterIndex - 1 : chars.Length - 1;
		SelectIndexedCharacter(newIndex);
	}

	public void SelectIndexedCharacter(int index)
	{
		int last = characterIndex;
		characterIndex = index;

		chars[last].prefab.SetActive(false);
		chars[characterIndex].prefab.SetActive(true);

		BackgroundSelection.instance.SetBackground(chars[characterIndex].background);

		// Needs BackgroundSelection.instance and BeamLazer.instance to be assigned and a Player
		// under the new prefab.
		BeamLazer.instance.ChangeParent(chars[characterIndex].prefab.GetComponentInChildren<Player>().projectileFiringPoint);
	}
}
