/*
 * On each left click or tap, casts a ray from the AR camera and passes the name of the nearest hit
 * collider's object to a PugliaMiniaturaSystem on this same object, if there is one.
 */
using UnityEngine;

public class Cliccable3DARObjects : MonoBehaviour {

	public Camera cameraAR;

	// Update is called once per frame
	void Update () {
		if (Input.GetMouseButtonDown (0)) { 
			Ray ray = cameraAR.ScreenPointToRay (Input.mousePosition); 
			RaycastHit hit;

			if( Physics.Raycast( ray, out hit ) ) {
				PugliaMiniaturaSystem pugliaMiniaturaSystem = gameObject.GetComponent<PugliaMiniaturaSystem>();
				if (pugliaMiniaturaSystem != null) {
					pugliaMiniaturaSystem.OnMonumentoScelto(hit.collider.gameObject.name);
				}
			}
		}
	}
}
