/*
 * Sets the UITexture material's _Alpha texture to a mask at start, and each frame turns the object
 * 180 degrees in landscape-right orientation and upright otherwise.
 */
using UnityEngine;

public class UITextureWithMask : Base {
	public Texture2D m_maskTexture;
	public Texture2D m_maskTextureFlipped;

	public override void Start() {
		base.Start();
		ApplyMask();
	}

	public void ApplyMask() {
		UITexture tex = gameObject.GetComponent<UITexture>();
		if(tex != null && tex.material != null) {
			tex.material.SetTexture("_Alpha", m_maskTexture);
		}
	}

	public void Update() {
		if( Screen.orientation == ScreenOrientation.LandscapeRight ) {
			transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 180.0f );
		} else {
			transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f );
		}
	}
}
