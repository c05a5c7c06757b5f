/*
 * Ends the intro when OnIntroEnded is called: it stops this object's Animator, sets the shared
 * intro-ended flag and destroys the intro object.
 */
using UnityEngine;

public class AnimationsFunctions : MonoBehaviour
{
	public GameObject intro;
	// Use this for initialization
	void Start ()
	{

	}

	public void OnIntroEnded ()
	{
		Animator animator = gameObject.GetComponent<Animator> ();
		if (animator != null) {
			animator.enabled = false;
		}

		DataModel.INTRO_ENDED = true;
		if (intro != null) {
			Destroy(intro);
		}
	}
}
