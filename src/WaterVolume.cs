using UnityEngine;

/// <summary>
/// The tank: remainingWater runs from 0 to 100 and moves toward its target at the rate given.
/// </summary>
public class WaterVolume : MonoBehaviour
{
	public static WaterVolume instance;

	public static float remainingWater = 100f;
	public static bool waterEmpty;

	public Transform xForm;
	/// <summary>
	/// A loss that leaves less than this offers the water ad.
	/// </summary>
	public float waterAdLevel = 50f;

	float targetWater;
	float changeRate;

	void Awake()
	{
		instance = this;
		xForm = transform;
		remainingWater = targetWater = 100f;
		waterEmpty = false;
	}

	public void ReturnWater(float amount, float ratePerSecond)
	{
		ChangeWater(amount, ratePerSecond);
	}

	public void LoseWater(float amount, float ratePerSecond)
	{
		ChangeWater(-amount, ratePerSecond);
		if (targetWater < waterAdLevel) {
			GameScreen.ShowWaterAdButton();
		}
	}

	void ChangeWater(float amount, float ratePerSecond)
	{
		targetWater = Mathf.Clamp(targetWater + amount, 0f, 100f);
		changeRate = ratePerSecond;
	}

	void Update()
	{
		remainingWater = Mathf.MoveTowards(remainingWater, targetWater, changeRate * Time.deltaTime);
		waterEmpty = remainingWater <= 0f;
	}
}
