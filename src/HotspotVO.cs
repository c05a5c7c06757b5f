/*
 * Holds the name of a scene object that DetectCurrentARImageTarget links to this object's
 * transform.
 */
using UnityEngine;

public class HotspotVO : MonoBehaviour
{
	public string hotspotName = string.Empty;
}
