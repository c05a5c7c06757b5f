/*
 * A photo card fills its "Photo", "Title" and "Caption" children from inspector fields. With
 * ExecuteInEditMode it re-applies them every edit-mode frame, so edits show without playing. After
 * filling, Init re-runs ParallaxEffect.Init so the parallax offsets match the new layout. SetPhoto
 * replaces the sprite from a Resources path and hides the photo child when none loads.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class PhotoBox : MonoBehaviour {

	public Sprite image;
	public string title = string.Empty;
	public string caption = string.Empty;

	void Start () {	
		Init ();
	}
	
	public void Init() {
		//Photo
		GameObject photoItem = this.transform.Find ("Photo").gameObject;
		if (photoItem != null) {
			Image photoImage = photoItem.GetComponent<Image>();
			
			if(photoImage != null) {
				photoImage.sprite = this.image;
			}
		}

		//Title
		GameObject titleItem = this.transform.Find ("Title").gameObject;
		if (titleItem != null) {
			Text text = titleItem.GetComponent<Text>();
			
			if(text != null) {
				text.text = this.title;
			}

			RectTransform rect = titleItem.GetComponent<RectTransform>();

			if(rect != null) {
				Vector2 p = rect.anchoredPosition;

				// A null or whitespace-only caption puts the title at y 63; otherwise it sits at
				// 95 to leave room for the caption.
				if(caption == null || caption.Trim() == string.Empty) {
					p.y = 63;
				} else {
					p.y = 95;
				}
				
				rect.anchoredPosition = p;
			}
		}
		
		//Caption
		GameObject captionItem = this.transform.Find ("Caption").gameObject;
		if (captionItem != null) {
			Text text = captionItem.GetComponent<Text>();
			
			if(text != null) {
				text.text = this.caption;
			}
		}	
		
		ParallaxEffect parallaxEffect = this.gameObject.GetComponent<ParallaxEffect>();
		if (parallaxEffect != null) {
			// Re-measures the photo and cell heights after the children change.
			parallaxEffect.Init();
		}
	}

	public void SetShadowColor(Color c) {
		//Shadow
		GameObject shadow = this.transform.Find ("Shadow").gameObject;
		if (shadow != null) {
			Image i = shadow.GetComponent<Image>();
			
			if(i != null) {
				i.color = c;
			}
		}
	}

	public void SetPhoto(string path) {
		//Photo
		GameObject photo = this.transform.Find ("Photo").gameObject;
		if( photo != null ) {
			Image photoImage = photo.GetComponent<Image>();

			if(photoImage != null) {
				// Cleared first, so every failed load leaves no sprite and a hidden photo.
				photoImage.sprite = null;
				// clear current image
				this.image = null;
				
				// Check if file path is valid
				if( path != null && path.Trim() != string.Empty) {
					// The path is a Resources path, loaded as a Sprite; any other asset type gives
					// null.
					Sprite s = Resources.Load(path, typeof(Sprite)) as Sprite;
					
					// check if we got an actual image sprite back
					if( s != null ){
						photoImage.sprite = s;
						this.image = s;
						photo.SetActive(true);
					} else {
						photo.SetActive(false);
					}
					
				} else {
					photo.SetActive(false);
				}
			} else {
				photo.SetActive(false);
			}
		}
	}

	void Update () {
		if(!Application.isPlaying) {
			// In edit mode this runs Init again on every frame.
			Start ();
		}
	}

}
