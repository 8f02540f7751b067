/*
 * Starts an animator state at a random or fixed normalized time, sets a playback speed, and can
 * remove itself once Start has run. OnEnable repeats the state start, so the offset is applied
 * again each time the object is re-enabled while the component still exists.
 */
using UnityEngine;

public class AnimationTimeOffset : MonoBehaviour {

	public bool randomTime = true;
	public bool destroyOnStart = true;
	public int layerIndex;
	public float time;
	public string stateName;

	public float playbackSpeed = 1f;

	Animator animator;

	void Awake()
	{
		animator = GetComponent<Animator> ();
	}

	void Start()
	{
		if (randomTime) {
			animator.Play(stateName,layerIndex, Random.Range(0f,1f));
		} else {
			animator.Play(stateName,layerIndex,time);
		}

		animator.speed = playbackSpeed;

		if (destroyOnStart) {
			Destroy(this);
		}
	}

	void OnEnable()
	{
		if (randomTime) {
			animator.Play(stateName,layerIndex, Random.Range(0f,1f));
		} else {
			animator.Play(stateName,layerIndex,time);
		}
	}
}
