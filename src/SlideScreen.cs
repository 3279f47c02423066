/*
 * Shows a folder of .png and .jpg images as slides on the server, one at a time. Show lists and
 * sorts the folder's images and displays the first, and ShowNextSlide and ShowPreviousSlide step
 * through them. Each step loads the image from disk into one of two UITextures that take turns, so
 * the outgoing slide tweens out while the incoming one tweens in. After each change, the screen
 * reports its state through SharedScreenManager.StateChangedOnServer to the client that opened it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class SlideScreen : SharedScreenBaseScreen
{
    /// <summary>
    /// Its size is the area each slide is fitted into and the distance slides travel.
    /// </summary>
    public UISprite m_background;
    /// <summary>
    /// The two alternating slide surfaces. Both must be assigned, since Awake and Show use them
    /// without a null check.
    /// </summary>
    public UITexture m_texture0 = null;
    public UITexture m_texture1 = null;

    public enum SlideState
    {
        NoSlide,
        ShowingSlide,
    };

    /// <summary>
    /// The client that last called Show; every later state report goes to it.
    /// </summary>
    private NetworkPlayer m_clientThatTriggeredTheCode;
    private SlideState m_slideState = SlideState.NoSlide;

    /// <summary>
    /// Whichever of the two surfaces shows the current slide, or null before the first slide.
    /// </summary>
    private UITexture m_texture = null;

    private List<string> m_slideFileNames = new List<string>();
    private int m_currentSlideIndex = -1;

    public SlideScreen() {}

    public override void Awake()
    {
        base.Awake();

        m_texture0.gameObject.SetActive(false);
        m_texture1.gameObject.SetActive(false);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        if ((m_texture0 != null) && (m_texture0.mainTexture != null))
        {
            UnityEngine.Object.Destroy(m_texture0.mainTexture);
            m_texture0.mainTexture = null;
        }

        if ((m_texture1 != null) && (m_texture1.mainTexture != null))
        {
            UnityEngine.Object.Destroy(m_texture1.mainTexture);
            m_texture1.mainTexture = null;
        }
    }

    public void Show(NetworkPlayer networkPlayer, string path)
    {
        base.Show();

        m_texture0.gameObject.SetActive(false);
        m_texture1.gameObject.SetActive(false);
        // Clearing m_texture makes the first slide appear in place, without the slide-in tween.
        m_texture = null;

        m_clientThatTriggeredTheCode = networkPlayer;

		m_slideState = SlideState.ShowingSlide;
		// ShowSlide(0) sends another report once the first slide is loaded, and sends nothing more
		// if the folder holds no images.
		SharedScreenManager.Instance.StateChangedOnServer(networkPlayer);

		m_slideFileNames.Clear();

        string baseDirectory = Path.GetFullPath(".");
        // GetFullPath resolves any .. segments, so the check below compares the resolved target
        // against the working directory.
        string directory = Path.GetFullPath(baseDirectory + "/" + path);

        if (IsInsideFolder(baseDirectory, directory))
        {
            DirectoryInfo d = new DirectoryInfo(directory);

            // A missing folder gives an empty list, so no slide is shown.
            FileInfo[] Files = d.Exists ? d.GetFiles("*") : new FileInfo[0];

            foreach(FileInfo file in Files) 
            {
                string extension = file.Extension.ToLower();
                if (extension == ".png" || extension == ".jpg")
                {
                    m_slideFileNames.Add(file.FullName);
                }
            }
        }
        else
        {
            Debug.Log("Slide folder is outside of " + baseDirectory + ": " + path);
        }

        // The default string comparison orders slide10 before slide2, so numbered files keep their
        // order only when the numbers are zero-padded.
        m_slideFileNames.Sort();

        m_currentSlideIndex = -1;
        ShowSlide(0, true);
    }

    /// <summary>
    /// Reports the emptied state to the client that last called Show.
    /// </summary>
    public override void Hide()
    {
        base.Hide();

		m_slideState = SlideState.NoSlide;

		m_currentSlideIndex = -1;
		m_slideFileNames.Clear();

		SharedScreenManager.Instance.StateChangedOnServer(m_clientThatTriggeredTheCode);
	}

	/// <summary>
	/// At the last slide the index runs past the list, and at the first slide it becomes -1;
	/// ShowSlide ignores both.
	/// </summary>
	public void ShowNextSlide()
	{
		ShowSlide(m_currentSlideIndex + 1, true);
	}

	public void ShowPreviousSlide()
	{
		ShowSlide(m_currentSlideIndex - 1, false);
	}

	/// <summary>
	/// An out-of-range index returns before anything changes, including the state report.
	/// </summary>
	public void ShowSlide(int slideIndex, bool scrollForward)
    {
		if ((slideIndex < 0) || (slideIndex >= m_slideFileNames.Count))
        {
            return;
        }

        float screenWidth = m_background.width;
        float screenHeight = m_background.height;

        m_currentSlideIndex = slideIndex;

        UITexture oldTexture = m_texture;

        // The outgoing surface moves one screen width left when going forward, or right when going
        // back, while fading out. HideSlideFinished deactivates it when the move ends.
        if (m_texture != null)
        {
            // Stops a tween still running on this transform, so a quick second step starts from
            // wherever the surface is.
            HOTween.Kill(m_texture.transform);

            Vector3 startPosition = new Vector3(-screenWidth, 0f, -5f);

            if (!scrollForward)
            {
                startPosition.x *= -1f;
            }

            HOTween.To(m_texture.transform, 0.25f,
                                new TweenParms().Prop("localPosition", startPosition)
                                                .Ease(EaseType.EaseInOutSine)
                                                .OnComplete(HideSlideFinished, m_texture.gameObject));

            HOTween.To(m_texture, 0.25f,
                                new TweenParms().Prop("alpha", 0f));
        }

        // Surfaces alternate: null or m_texture1 gives m_texture0, and m_texture0 gives
        // m_texture1.
        m_texture = (m_texture == m_texture0) ? m_texture1 : m_texture0;

        if (m_texture != null)
        {
            m_texture.gameObject.SetActive(true);
            HOTween.Kill(m_texture.transform);

            if (oldTexture != null)
            {
                // The incoming surface starts on the opposite side, one width right going forward
                // or left going back, so both surfaces move the same way.
                Vector3 startPosition = new Vector3(screenWidth, 0f, -5f);

                if (!scrollForward)
                {
                    startPosition.x *= -1f;
                }

                m_texture.transform.localPosition = startPosition;
                m_texture.alpha = 0f;

                HOTween.To(m_texture.transform, 0.25f,
                                    new TweenParms().Prop("localPosition", new Vector3(0f, 0f, -5f))
                                                    .Ease(EaseType.EaseInOutSine));

                HOTween.To(m_texture, 0.25f,
                                    new TweenParms().Prop("alpha", 1f));
            }
            else
            {
                m_texture.transform.localPosition = new Vector3(0f, 0f, -5f);
                m_texture.alpha = 1f;
            }
        }

		byte[] pngBytes = System.IO.File.ReadAllBytes(m_slideFileNames[m_currentSlideIndex]);

        if (pngBytes != null)
        {
            // LoadImage replaces the 4x4 placeholder with the image's own size.
            Texture2D texture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
            texture.LoadImage(pngBytes);

            // The texture loaded two steps earlier is still on this surface, so it is destroyed
            // before being replaced.
            if (m_texture.mainTexture != null)
            {
                UnityEngine.Object.Destroy(m_texture.mainTexture);
                m_texture.mainTexture = null;
            }

            m_texture.mainTexture = texture;

            m_texture.uvRect = new Rect(0f, 0f, 1f, 1f);

            float screenRatio = screenWidth / screenHeight;
            float imageRatio = (float)texture.width / (float)texture.height;

            float newImageHeight, newImageWidth;

            // Fits the image inside the background while keeping its aspect ratio. On 1920x1080, a
            // 1024x768 image (1.33 ≤ 1.78) becomes 1440x1080, and a 2000x500 image (4.0) becomes
            // 1920x480.
            if (imageRatio <= screenRatio)
            {
                newImageHeight = screenHeight;
                newImageWidth = screenHeight * imageRatio;
            }
            else
            {
                newImageWidth = screenWidth;
                newImageHeight = newImageWidth / imageRatio;
            }

            m_texture.width = (int)newImageWidth;
            m_texture.height = (int)newImageHeight;
        }

        SharedScreenManager.Instance.StateChangedOnServer(m_clientThatTriggeredTheCode);
    }

    /// <summary>
    /// True when fullPath equals baseDirectory or starts with it plus a separator. With base /app,
    /// /app/slides passes but /application does not, because the prefix is /app/. The comparison is
    /// ordinal, so letter case must match.
    /// </summary>
    private static bool IsInsideFolder(string baseDirectory, string fullPath)
    {
        string prefix = baseDirectory;
        if (!prefix.EndsWith(Path.DirectorySeparatorChar.ToString()) && !prefix.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
        {
            prefix += Path.DirectorySeparatorChar;
        }
        return string.Equals(fullPath, baseDirectory, StringComparison.Ordinal) || fullPath.StartsWith(prefix, StringComparison.Ordinal);
    }

    /// <summary>
    /// e.parms holds the extra arguments given to OnComplete, which here is just the outgoing
    /// surface's GameObject.
    /// </summary>
    private void HideSlideFinished(TweenEvent e)
    {
        GameObject gameObject = (GameObject)((object[])e.parms)[0];

        gameObject.SetActive(false);
    }

	public SlideState CurrentSlideState
	{
		get { return m_slideState; }
	}

    public int CurrentSlideIndex
    {
        get { return m_currentSlideIndex; }
    }

    public int NumSlides
    {
        get { return m_slideFileNames.Count; }
    }
} // SlideScreen
