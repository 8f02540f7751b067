/*
 * Moves a shared aim marker each frame. While the game has started and the last touch was under
 * 1.5 seconds ago, it follows the last touch point, snapping there when the beam is enabled and
 * easing otherwise. At all other times it eases toward a fallback transform.
 */
using UnityEngine;

public class AimTarget : MonoBehaviour {

	public static AimTarget instance;

	public Transform xForm;

	public Transform noTarget;

	public float moveRate = 1f;

	void Awake()
	{
		instance = this;
		xForm = transform;
	}

	public void Snap()
	{
		xForm.position = GameManager.instance.lastTouchPos;
	}

	void Update()
	{
		if (GameManager.gameStarted && (Time.time < GameManager.instance.lastTouchTime + 1.5f))
		{
			if(BeamLazer.instance.beamEnabled)
			{
				xForm.position = GameManager.instance.lastTouchPos;
			}
			else
			{
				xForm.position = Vector3.Lerp(xForm.position, GameManager.instance.lastTouchPos, Time.fixedDeltaTime * moveRate);
			}
		}
		else
		{
			xForm.position = Vector3.Lerp(xForm.position, noTarget.position, Time.fixedDeltaTime * moveRate);
		}
	}
}
