using UnityEngine;

/// <summary>
/// Tints the particles with one colour per background.
/// </summary>
public class ParticleSceneColor : MonoBehaviour
{
	public Color[] colors;
	ParticleSystem particles;

	void Awake()
	{
		particles = GetComponent<ParticleSystem>();
	}

	void Start()
	{
		BackgroundSelection.instance.particleColors.Add(this);
		UpdateColor(BackgroundSelection.instance.GetCurrent());
	}

	public void UpdateColor(int backgroundIndex)
	{
		particles.startColor = colors[backgroundIndex];
	}
}
