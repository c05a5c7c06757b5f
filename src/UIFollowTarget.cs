using UnityEngine;

/// <summary>
/// Keeps its UI element over the screen position of targetTransform, seen by the main camera. The
/// canvas covers the screen, so a UI world position is in screen pixels.
/// </summary>
public class UIFollowTarget : MonoBehaviour
{
	public Transform targetTransform;

	void LateUpdate ()
	{
		Camera camera = Camera.main;
		if (targetTransform != null && camera != null) {
			Vector3 screenPoint = camera.WorldToScreenPoint (targetTransform.position);
			transform.position = new Vector3 (screenPoint.x, screenPoint.y, 0f);
		}
	}
}
