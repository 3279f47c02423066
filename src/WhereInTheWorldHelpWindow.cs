/*
 * Shows a hint popup for a question. ShowWindow sets the header and starts LoadImage, which reads
 * the hint bytes from Resources under a name built from the question number. If the asset exists,
 * it decodes the bytes into a texture sized to the image's pixels and snaps the scroll view to
 * center on it.
 */
using System.Collections;

using UnityEngine;

public class WhereInTheWorldHelpWindow : CommonMenuWindow {
	public UILabel m_headerLabel;
	public UITexture m_uiTexture;
	public BoxCollider m_textureBoxCollider;
	
	public UIScrollView m_scrollView;
	public UICenterOnChild m_centerOnChild;

	// Use this for initialization
	override public void Awake ()
	{
		base.Awake ();
		
		// Centering stays off until an image has been loaded.
		m_centerOnChild.enabled = false;
	}
	
	override public void OnDestroy ()
	{
		base.OnDestroy();
	}

	override public void Start () {
		base.Start();
	}

	public void ShowWindow(WhereInTheWorldQuestion question)
	{
		base.ShowWindow(true);
		
		m_headerLabel.text = "Hint";
		
		
		NGUITools.SetActive (m_uiTexture.gameObject, true);
		
		// "D2" pads the number to two digits, so question 5 loads "hint05".
		StartCoroutine(LoadImage("hint" + question.m_questionNumber.ToString("D2")));
	}

	public void CloseButtonPressed(GameObject go)
	{
		AudioManager.Instance.PlayDefaultButtonClick();
		HideWindow();
	}
	
	public IEnumerator LoadImage( string imageName)
	{
		// Load the hint image bytes from resources
		TextAsset imageAsset = Resources.Load<TextAsset>("Classroom/WhereInTheWorld/" + imageName);
		
		// Waits one frame after loading the asset before decoding it.
		yield return 0;
		
		
		Texture2D texture = null;
		if(imageAsset != null)
		{
			// The 2x2 size is only a starting size; LoadImage resizes the texture to the decoded
			// image.
			texture = new Texture2D(2,2);
			texture.LoadImage( imageAsset.bytes );
		}
		
		if(texture != null)
		{
			NGUITools.SetActive (m_uiTexture.gameObject, true);
			
			m_uiTexture.width = texture.width;
			m_uiTexture.height = texture.height;
			m_uiTexture.mainTexture = texture;
			
	
			
			m_textureBoxCollider.size = new Vector2(texture.width, texture.height);
			
			// A very high spring strength makes Recenter snap at once; centering is then switched
			// off, softened and unlinked from the scroll view.
			m_centerOnChild.springStrength = 1000f;
			m_centerOnChild.Recenter();

			m_centerOnChild.enabled = false;
			m_centerOnChild.springStrength = 8f;
			m_scrollView.centerOnChild = null;
		}
		
	}
}
