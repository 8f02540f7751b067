/*
 * Keeps a fixed horizontal view width on an orthographic camera. It recomputes the camera's size
 * and height whenever the aspect ratio changes and raises onAspectRatioChanged for listeners.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraManager : MonoBehaviour {

	public static CameraManager instance;

	public enum Aspect
	{
		None,
		FourThree,
		SixteenNine,
		SixteenTen,
		ThreeTwo,
	}
	
	public event System.Action<float> onAspectRatioChanged;
	float lastAspectRatio;

	Camera gameCamera;
	Transform xForm;

	public float orthoWidth = 13.6192f;
	public float yOffset = -3.35f;
	public float yAnchor = 1.0f;

	void UpdateCameraSettings(float aspectRatio)
	{
		// Example at 16:9: 13.6192 / 1.778 ≈ 7.66 half-height, so the camera y becomes 7.66 - 3.35
		// ≈ 4.31.
		float newSize = orthoWidth / aspectRatio;
		gameCamera.orthographicSize = newSize;
		Vector3 pos = xForm.position;
		pos.y = (yAnchor * newSize) + yOffset;
		xForm.position = pos;
	}

	void Awake () 
	{
		instance = this;
		xForm = this.transform;

		gameCamera = GetComponent<Camera>();
		UpdateCameraSettings(gameCamera.aspect);
		onAspectRatioChanged += UpdateCameraSettings;
	}
	
	void Update () {

		float currentAspectRatio = gameCamera.aspect;
		// lastAspectRatio starts at 0, so the first Update applies the settings again.
		if (currentAspectRatio != lastAspectRatio)
		{
			lastAspectRatio = currentAspectRatio;
			onAspectRatioChanged(currentAspectRatio);
		}
	}
}
