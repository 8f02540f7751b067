/*
 * Shows the saved background sprite and passes the current background index to the registered
 * SpriteSceneColor and ParticleSceneColor objects when the background changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackgroundSelection : MonoBehaviour {

	public static BackgroundSelection instance;

	public SpriteRenderer bgRenderer;

	int backgroundIndex;

	[System.NonSerialized] public List<SpriteSceneColor> spriteColors;

	[System.NonSerialized] public List<ParticleSceneColor> particleColors;

	public int GetCurrent()
	{
		return backgroundIndex;
	}

	void Awake () 
	{
		instance = this;
		backgroundIndex = GameData.GetBackground();
		// Needs CharacterSelection.instance to be set before this Awake runs, because the saved
		// index addresses its chars array.
		bgRenderer.sprite = CharacterSelection.instance.chars[backgroundIndex].background;

		spriteColors = new List<SpriteSceneColor>();

		particleColors = new List<ParticleSceneColor>();
	}
	
	void UpdateColors()
	{
		foreach(SpriteSceneColor renderer in spriteColors)
		{
			renderer.UpdateColor(backgroundIndex);
		}

		foreach(ParticleSceneColor particles in particleColors)
		{
			particles.UpdateColor(backgroundIndex);
		}
	}

	/// <summary>
	/// backgroundIndex is not updated here, so the colours are refreshed with the index read in
	/// Awake.
	/// </summary>
	public void SetBackground(Sprite background)
	{
		bgRenderer.sprite = background;

		UpdateColors();
	}
}
