/*
 * Sets the RectTransform pivot to the sprite's own pivot as a fraction; for example, pixel pivot
 * (50, 50) on a 200×100 sprite gives (0.25, 0.5).
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageUseSpriteRectPivot : MonoBehaviour
{
	void Awake () {
		var image = GetComponent<Image>();

		var imageSize = new Vector2(image.sprite.rect.width, image.sprite.rect.height);
		var imagePivot = image.sprite.pivot;

		var pivot = new Vector2(imagePivot.x / imageSize.x, imagePivot.y / imageSize.y);
		GetComponent<RectTransform>().pivot = pivot;
	}
}
