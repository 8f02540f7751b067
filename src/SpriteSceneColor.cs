using UnityEngine;

/// <summary>
/// Tints the sprite with one colour per background.
/// </summary>
public class SpriteSceneColor : MonoBehaviour
{
	public Color[] colors;
	SpriteRenderer spriteRenderer;

	void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	void Start()
	{
		BackgroundSelection.instance.spriteColors.Add(this);
		UpdateColor(BackgroundSelection.instance.GetCurrent());
	}

	public void UpdateColor(int backgroundIndex)
	{
		spriteRenderer.color = colors[backgroundIndex];
	}
}
