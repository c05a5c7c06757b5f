/*
 * Each frame, picks the nearest image target to the camera whose Cube renderer is enabled, and
 * keeps one monument prefab instance parented to it. Start records each target's offset from a
 * reference target and then destroys the reference; Update uses that offset to place the prefab.
 * When the chosen target changes, the instance is destroyed and rebuilt, and when no target is
 * active it is removed. Each new instance publishes its small and large monument groups to
 * DataModel and shows one group, according to DataModel.SHOW_MONUMENTI_PICCOLI.
 */
using UnityEngine;
using System.Collections.Generic;

public class DetectCurrentARImageTarget : MonoBehaviour
{
	public GameObject[] imageTargets;
	public GameObject realImageTarget;

	public Camera ARCamera;

	public GameObject prefabMonumenti;
	public GameObject lightMonumentiPiccoli;

	private GameObject _monumentiInstance;

	/// <summary>
	/// Identity rotation, also used to reset a target's stored rotation when the target drops out.
	/// </summary>
	private Quaternion zeroAngle = Quaternion.Euler (Vector3.zero);

	/// <summary>
	/// Per-target tracking record built in Start; deltaRotation is the angle the target turned
	/// since the previous frame.
	/// </summary>
	private class ImageTargetProperty
	{
		public GameObject imageTarget;
		public MeshRenderer firstChildMeshRenderer;

		public Quaternion precRotation;
		public float deltaRotation;

		/// <summary>
		/// The target's world position minus the reference's, captured once in Start.
		/// </summary>
		public Vector3 offsetFromRealImageTarget;

		public bool active;
	}

	private List<ImageTargetProperty> _imageTargetProperties = new List<ImageTargetProperty>();

	// Use this for initialization
	void Start ()
	{
		if (imageTargets != null && realImageTarget != null) {
			foreach (GameObject imageTarget in imageTargets) {
				ImageTargetProperty property = new ImageTargetProperty ();
				property.imageTarget = imageTarget;
				property.precRotation = imageTarget.transform.rotation;
				property.deltaRotation = 0;
				property.active = false;
				property.offsetFromRealImageTarget = imageTarget.transform.position - realImageTarget.transform.position;

				// A target counts as seen only while this child's renderer is enabled, so a target
				// without a Cube child never becomes active.
				Transform firstChild = imageTarget.transform.Find ("Cube");
				if (firstChild != null) {
					property.firstChildMeshRenderer = firstChild.GetComponent<MeshRenderer> ();
				}

				_imageTargetProperties.Add (property);
			}

			// The reference is destroyed once all the offsets are stored.
			Destroy (realImageTarget);
			realImageTarget = null;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (_imageTargetProperties != null && _imageTargetProperties.Count > 0) {

			foreach (ImageTargetProperty property in _imageTargetProperties) {
				if (property.imageTarget.activeSelf) {
					if (property.firstChildMeshRenderer != null && property.firstChildMeshRenderer.enabled) {
						property.active = true;
						// On the first frame after a target was inactive, this is measured against
						// identity, because the stored rotation was reset.
						property.deltaRotation = Quaternion.Angle (property.precRotation, property.imageTarget.transform.rotation);
						property.precRotation = property.imageTarget.transform.rotation;
					} else {
						property.active = false;
						property.precRotation = zeroAngle;
						property.deltaRotation = 0;
					}
				} else {
					property.active = false;
					property.precRotation = zeroAngle;
					property.deltaRotation = 0;
				}
			}

			bool monumentiShown = false;

			ImageTargetProperty imageTargetActive = null;
			float dist = float.MaxValue;
			if (_imageTargetProperties != null && _imageTargetProperties.Count > 0) {
				// Keeps the active target closest to the camera; because the test is strict, a tie
				// keeps the earlier target in the list.
				for (int i = 0; i < _imageTargetProperties.Count; i++) {
					if (_imageTargetProperties [i].active) {
						Vector3 diff = ARCamera.transform.position - _imageTargetProperties [i].imageTarget.transform.position;
						float currentDist = diff.magnitude;
						if (currentDist < dist) {
							dist = currentDist;
							imageTargetActive = _imageTargetProperties [i];
						}
					}
				}

				if (imageTargetActive != null) {

					// A prefab attached to a different target is dropped so it can be rebuilt on
					// the new one.
					if (_monumentiInstance != null && _monumentiInstance.transform.parent.gameObject != imageTargetActive.imageTarget) {
						Destroy (_monumentiInstance);
						_monumentiInstance = null;
					}

					if (_monumentiInstance == null) {
						GameObject go = Instantiate (prefabMonumenti, Vector3.zero, zeroAngle) as GameObject;
						go.transform.parent = imageTargetActive.imageTarget.transform;
						go.transform.localPosition = Vector3.zero;
						go.transform.localRotation = zeroAngle;

						Vector3 v1 = go.transform.localPosition;
						// Negates the offset and divides by the target's local scale, leaving y at
						// 0. For example, an offset x of 0.2 on a target scaled 2 gives a local x
						// of -0.1.
						v1.x = (-imageTargetActive.offsetFromRealImageTarget.x) / imageTargetActive.imageTarget.transform.localScale.x;
						v1.z = (-imageTargetActive.offsetFromRealImageTarget.z) / imageTargetActive.imageTarget.transform.localScale.z;
						go.transform.localPosition = v1;

						_monumentiInstance = go;

						// Needs these child paths in the prefab; they are looked up once for each
						// new instance.
						DataModel.MONUMENTI_PICCOLI = go.transform.Find ("Scelta Monumenti").Find ("Monumenti piccoli").gameObject;
						DataModel.MONUMENTI_GRANDI = go.transform.Find ("Monumenti grandi").gameObject;

						// With small monuments off, only the large group shows, and within it only
						// the child named NOME_MONUMENTO_ATTIVO and the Luci child.
						if (!DataModel.SHOW_MONUMENTI_PICCOLI) {
							if (DataModel.MONUMENTI_PICCOLI != null) {
								DataModel.MONUMENTI_PICCOLI.SetActive (false);
							}

							if (lightMonumentiPiccoli != null) {
								lightMonumentiPiccoli.SetActive (false);
							}

							if (DataModel.MONUMENTI_GRANDI != null) {
								DataModel.MONUMENTI_GRANDI.SetActive (true);
								foreach (Transform child in DataModel.MONUMENTI_GRANDI.transform) {
									if (child.name == DataModel.NOME_MONUMENTO_ATTIVO) {
										child.gameObject.SetActive (true);
									} else if (child.name == "Luci") {
										child.gameObject.SetActive (true);
									} else {
										child.gameObject.SetActive (false);
									}
								}
							}

						} else {
							if (DataModel.MONUMENTI_PICCOLI != null) {
								// Each small monument with a HotspotVO passes its transform to the
								// UIFollowTarget on the scene object named by hotspotName.
								foreach (Transform child in DataModel.MONUMENTI_PICCOLI.transform) {
									HotspotVO hotspotVO = child.GetComponent<HotspotVO> ();
									if (hotspotVO != null) {
										GameObject hotspotGameObject = GameObject.Find (hotspotVO.hotspotName);
										if (hotspotGameObject != null) {
											UIFollowTarget uiFollowTarget = hotspotGameObject.GetComponent<UIFollowTarget> ();
											if (uiFollowTarget != null) {
												uiFollowTarget.targetTransform = child;
											}
										}
									}
								}
								DataModel.MONUMENTI_PICCOLI.SetActive (true);
							}

							if (lightMonumentiPiccoli != null) {
								lightMonumentiPiccoli.SetActive (true);
							}

							if (DataModel.MONUMENTI_GRANDI != null) {
								DataModel.MONUMENTI_GRANDI.SetActive (false);
							}
						}
					}

					monumentiShown = true;
				} else {
					monumentiShown = false;
				}
			}

			// Removes the prefab when no target is active this frame.
			if (!monumentiShown && _monumentiInstance != null) {
				Destroy (_monumentiInstance);
				_monumentiInstance = null;
			}
		}
	}
}
