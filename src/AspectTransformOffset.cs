/*
 * Positions and scales an object by screen aspect, treating each value as a linear function of
 * height over width fitted through a 4:3 preset and a 16:9 preset. Start solves the formula value
 * = const + relative / aspect from both presets, applies it, and subscribes to CameraManager's
 * aspect-change event so it is applied again later.
 */
using UnityEngine;

[System.Serializable]
public class AspectTransformSettings
{
	public CameraManager.Aspect aspect;
	public Vector3 offset;
	public Vector3 scale = Vector3.one;
}

public class AspectTransformOffset : MonoBehaviour {

	Vector3 posRelative;
	Vector3 posConst;
	Vector3 scaleRelative;
	Vector3 scaleConst;

	public AspectTransformSettings[] settings;

	Transform xForm;

	void Awake()
	{
		xForm = transform;
	}

	void Start () 
	{
		AspectTransformSettings fourThree = null, sixteenNine = null;
		// If several entries share an aspect, the last one wins.
		foreach (var setting in settings) {
			if (setting.aspect == CameraManager.Aspect.FourThree) fourThree = setting;
			else if(setting.aspect == CameraManager.Aspect.SixteenNine) sixteenNine = setting;
		}

		// Without both presets the object keeps its authored transform and never subscribes.
		if (fourThree == null || sixteenNine == null) {
			return;
		}

		// 0.5625 is 9/16 and 0.75 is 3/4, so dividing by their difference, -0.1875, gives the
		// slope over inverse aspect, and the constant is what remains at 9/16.
		Vector3 posDelta = sixteenNine.offset - fourThree.offset;
		posRelative = posDelta / -0.1875f;
		posConst = sixteenNine.offset - posRelative * 0.5625f;

		Vector3 scaleDelta = sixteenNine.scale - fourThree.scale;
		scaleRelative = scaleDelta / -0.1875f;
		scaleConst = sixteenNine.scale - scaleRelative * 0.5625f;	

		UpdateState ((float)Screen.width/Screen.height);

		CameraManager.instance.onAspectRatioChanged += UpdateState;
	}

	void UpdateState(float aspectRatio)
	{
		var position = xForm.position;
		// The world position is overwritten entirely, so the offsets act as world coordinates. At
		// aspect 16/9 the inverse is 0.5625 and the 16:9 offset comes back exactly.
		position = posConst + posRelative / aspectRatio;
		xForm.position = position;

		xForm.localScale = scaleConst + scaleRelative / aspectRatio;
	}


}
