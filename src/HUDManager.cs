using UnityEngine;

public class HUDManager : MonoBehaviour
{
	public static HUDManager instance;

	public enum Screen
	{
		Start,
		Game,
		GameOver,
		Settings,
		Prize,
		Paused,
		Character,
		Credits,
	}

	/// <summary>
	/// One screen object per Screen value, in enum order; only the current one is active.
	/// </summary>
	public GameObject[] screens;
	public Screen currentScreen = Screen.Start;
	Screen previousScreen;

	void Awake()
	{
		instance = this;
	}

	public void GoToScreen(Screen screen)
	{
		if (screen == currentScreen) {
			return;
		}
		previousScreen = currentScreen;
		currentScreen = screen;
		for (int i = 0; i < screens.Length; i++) {
			screens[i].SetActive(i == (int)screen);
		}
	}

	public Screen GetPreviousScreen()
	{
		return previousScreen;
	}
}
