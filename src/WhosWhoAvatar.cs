/*
 * Draws the player's avatar, with one GameObject per gender indexed by the gender's integer value.
 * Setting Gender slides the chosen avatar on screen, slides the others off and deactivates them
 * after the slide. It then caches the body, head, clothing and hair sprites of the chosen avatar
 * and reapplies VisibleParts. The sprite-name setters write into those cached sprites, so Gender
 * must be set before BodySprite, HeadSprite, HairSprite or ClothingSprite. FaceTexture puts the
 * same photo into every photo texture and applies each one's mask.
 */
using UnityEngine;
using System;
using Holoville.HOTween;

public class WhosWhoAvatar : Base
{
    /// <summary>
    /// These are bit flags and can be combined. The Body flag controls both the body and the head
    /// sprites.
    /// </summary>
    [Flags]
    public enum AvatarPart
    {
        None    = 0x00,
        Body    = 0x01,
        Clothing= 0x02,
        Hair    = 0x04
    }
    /// <summary>
    /// Avatars are placed here in Awake and slide back here when they are not the selected gender.
    /// </summary>
    private readonly Vector3 OFFSCREEN_POSITION = new Vector3(-400.0f, 0.0f, 0.0f);
    private readonly Vector3 ONSCREEN_POSITION = new Vector3(0.0f, 0.0f, 0.0f);

    public GameObject[] m_avatars;
    public UITexture[] m_photoTextures;

    UISprite m_body;
    UISprite m_head;
    UISprite m_clothing;
    UISprite m_hair;

    WhosWhoRoot.GenderType m_gender;
    Texture m_faceTexture;
    string m_bodySprite;
    string m_headSprite;
    string m_hairSprite;
    Color m_hairColor;
    string m_clothingSprite;

    /// <summary>
    /// By default the body and hair are shown and the clothing is hidden.
    /// </summary>
    AvatarPart m_visibleParts = AvatarPart.Body | AvatarPart.Hair;

    public override void Awake()
    {
        base.Awake();

        for (int i = 0; i < m_avatars.Length; i++)
        {
            m_avatars[i].transform.localPosition = OFFSCREEN_POSITION;
            NGUITools.SetActive(m_avatars[i], false);
        }

        foreach (UITexture photoTexture in m_photoTextures)
        {
            photoTexture.alpha = 0.0f;
        }
    }

    public void HideAvatar(TweenEvent e)
    {
        // The OnComplete parameters arrive as an object array whose first element is the avatar
        // passed in the Gender setter.
        GameObject go = (GameObject)((object[])e.parms)[0];
        NGUITools.SetActive(go, false);
    }

    public WhosWhoRoot.GenderType Gender
    {
        get
        {
            return m_gender;
        }
        set
        {
            m_gender = value;
            for (int i = 0; i < m_avatars.Length; i++)
            {
                // The gender's integer value is used as the array index. For example, a gender
                // valued 1 selects m_avatars[1], so every selectable gender value must be a valid
                // index.
                bool positionAvatar = ((int)m_gender == i);
                // Stopping earlier tweens lets quick gender changes start clean slides rather than
                // stacking them.
                HOTween.Kill(m_avatars[i].transform);
                if (positionAvatar)
                {
                    NGUITools.SetActive(m_avatars[i], true);
                    HOTween.To(m_avatars[i].transform, 0.5f, new TweenParms().Prop("localPosition", ONSCREEN_POSITION).Ease(EaseType.EaseInOutCubic));
                }
                else
                {
                    HOTween.To(m_avatars[i].transform, 0.5f, new TweenParms().Prop("localPosition", OFFSCREEN_POSITION).Ease(EaseType.EaseInOutCubic).OnComplete(HideAvatar, (GameObject)m_avatars[i]));
                }
            }
            GameObject activeAvatar = m_avatars[(int)m_gender];

            // These child paths must exist under the chosen avatar, or Find returns null and the
            // GetComponent call fails.
            m_body = activeAvatar.transform.Find("BodyPanel/Body").gameObject.GetComponent<UISprite>();
            m_head = activeAvatar.transform.Find("BodyPanel/Head").gameObject.GetComponent<UISprite>();
            m_clothing = activeAvatar.transform.Find("ClothingPanel/Clothing").gameObject.GetComponent<UISprite>();
            m_hair = activeAvatar.transform.Find("HairPanel/Hair").gameObject.GetComponent<UISprite>();

            // Reassigning the stored flags applies them to the sprites just cached for the new
            // avatar.
            VisibleParts = m_visibleParts;
        }
    }

    public AvatarPart VisibleParts
    {
        get
        {
            return m_visibleParts;
        }
        set
        {
            m_visibleParts = value;
            // The sprites stay null until Gender has been set, and until then only the flags are
            // stored. For example, Body|Hair (0x05) shows the body, head and hair and hides the
            // clothing.
            if (m_body != null)
            {
                NGUITools.SetActive(m_body.gameObject, (m_visibleParts & AvatarPart.Body) > 0);
                NGUITools.SetActive(m_head.gameObject, (m_visibleParts & AvatarPart.Body) > 0);
            }
            if (m_clothing != null)
            {
                NGUITools.SetActive(m_clothing.gameObject, (m_visibleParts & AvatarPart.Clothing) > 0);
            }
            if (m_hair != null)
            {
                NGUITools.SetActive(m_hair.gameObject, (m_visibleParts & AvatarPart.Hair) > 0);
            }
        }
    }

    public Texture FaceTexture
    {
        get
        {
            return m_faceTexture;
        }
        set
        {
            m_faceTexture = value;
            foreach (UITexture photoTexture in m_photoTextures)
            {
                photoTexture.mainTexture = m_faceTexture;
                // Alpha is raised because Awake set every photo texture to invisible.
                photoTexture.alpha = 1.0f;

                UITextureWithMask mask = photoTexture.gameObject.GetComponent<UITextureWithMask>();
                mask.ApplyMask();
            }
        }
    }

    public string BodySprite
    {
        get
        {
            return m_bodySprite;
        }
        set
        {
            m_bodySprite = value;
            m_body.spriteName = m_bodySprite;
        }
    }

    public string HeadSprite
    {
        get
        {
            return m_headSprite;
        }
        set
        {
            m_headSprite = value;
            m_head.spriteName = m_headSprite;
        }
    }

    public string HairSprite
    {
        get
        {
            return m_hairSprite;
        }
        set
        {
            m_hairSprite = value;
            m_hair.spriteName = m_hairSprite;
        }
    }

    public Color HairColor
    {
        get
        {
            return m_hairColor;
        }
        set
        {
            m_hairColor = value;
            // The hair color is tweened over one second rather than set at once.
            HOTween.To(m_hair, 1.0f, new TweenParms().Prop("color", value));
        }
    }

    public string ClothingSprite
    {
        get
        {
            return m_clothingSprite;
        }
        set
        {
            m_clothingSprite = value;
            m_clothing.spriteName = m_clothingSprite;
        }
    }
}
