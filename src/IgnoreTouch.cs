/*
 * Button that rejects every raycast location, so pointer hits pass through it.
 */
using UnityEngine;
using UnityEngine.UI;

public class IgnoreTouch : Button, ICanvasRaycastFilter {
	public bool IsRaycastLocationValid (Vector2 sp, Camera eventCamera) {
		return false;
	}
}
