/*
 * Runs a step-by-step lesson as a state machine that moves through Nutrients, a badge page, the
 * Source, Rate, Time and Place mini-games, the earned badge and Done. ShowWindow pauses world time
 * and shows the page for currentState. Each Continue click advances the state in enum order, swaps
 * the active page, sets it up, and updates the side labels and progress bar. The mini-game pages
 * call back into this window through m_continueButton, PlayCorrectAudioClip and
 * LoopSprayAudioClip. Reaching Done hides the window, which restores time, and opens the crop
 * nutrients mini-game.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Holoville.HOTween;

public class InGameCropFourRsWindow : Window
{
    public GameObject m_window;
    public AudioClip m_correctAudioClip;
    public AudioClip m_incorrectAudioClip;
    public AudioClip m_badgeAudioClip;
    public AudioClip m_sprayAudioClip;

    public UISprite m_progressBarSprite;
    public UIButton m_continueButton;

    public InGameFourRsNutrients m_pageNutrients;
    public InGameFourRsBadge m_pageBadge;
    public InGameFourRsSourceGame m_pageSource;
    public InGameFourRsRateGame m_pageRate;
    public InGameFourRsTimeGame m_pageTime;
    public InGameFourRsPlaceGame m_pagePlace;

    public UILabel m_rightSourceLabel;
    public UILabel m_rightRateLabel;
    public UILabel m_rightTimeLabel;
    public UILabel m_rightPlaceLabel;

    /// <summary>
    /// Declaration order is the step order. Next walks the values in this order and
    /// ProgressBarSpriteName maps each one to a step sprite, so reordering or inserting members
    /// changes both the flow and the progress bar.
    /// </summary>
    public enum State
    {
        Nutrients,
        Unearned,
        Source,
        Rate,
        Time,
        Place,
        Earned,
        Done,
    }

    /// <summary>
    /// ShowWindow does not reset this, so the window opens on whatever page this field holds.
    /// </summary>
    public State currentState = State.Nutrients;

    private WorldObject m_worldObject;
    private Crop.CropInfo m_cropInfo;

    /// <summary>
    /// Holds the looping spray sound while one is playing and is null otherwise.
    /// </summary>
    private AudioSource m_sprayAudioSource;
    
    // called at start
    public override void Awake ()
    {
        base.Awake ();
    }
    
    //called on destroy
    public override void OnDestroy ()
    {
        base.OnDestroy ();
    }

    /// <summary>
    /// World time is set to 0 while the window is open, and HideWindow sets it back to 1. The
    /// best-practice tutorial starts only when no tutorial is running and the stored tutorial data
    /// does not record it as seen.
    /// </summary>
    public void ShowWindow(WorldObject worldObject, Crop.CropInfo cropInfo)
    {
        ShowWindow(true);
        m_worldObject = worldObject;
        m_cropInfo = cropInfo;
        InGameWorld.TimeScale = 0f;
        RefreshPages();
        SetupCurrentPage();
      
        if (!InGameRoot.Instance.m_tutorialManager.IsTutorialActive)
        {
            if (!StorageManager.Instance.GetTutorialData().GetSeenTutorial(InGameTutorialManager.TutorialType.Tutorial07_BestPractice.ToString()))
            {
                InGameRoot.Instance.m_tutorialManager.StartTutorial(InGameTutorialManager.TutorialType.Tutorial07_BestPractice, this.gameObject);
            }
        }
    }

    public override void HideWindow()
    {
        base.HideWindow();
        InGameWorld.TimeScale = 1f;
    }

    public void ContinueButtonClicked()
    {
        // Done is the last enum value, so Next would find nothing after it and First would throw;
        // this return prevents that.
        if (currentState == State.Done) return;

        AudioManager.Instance.PlayDefaultButtonClick();
        currentState = currentState.Next();
        RefreshPages();
        SetupCurrentPage();
    }

    public void PlayCorrectAudioClip()
    {
        AudioManager.Instance.Play(m_correctAudioClip, null, false, 1f, 1f);
    }

    /// <summary>
    /// The mini-games call this every frame with their current spray state, so both branches return
    /// early when nothing changes. A true call while a source exists does not start a second loop,
    /// and a false call with no source does nothing. Stopping destroys the source's game object.
    /// </summary>
    public void LoopSprayAudioClip(bool playing)
    {
        if (playing)
        {
            if (m_sprayAudioSource != null)
            {
                return;
            }

            m_sprayAudioSource = AudioManager.Instance.Play(m_sprayAudioClip, null, true, 1f, 1f);
        }
        else
        {
            if (m_sprayAudioSource == null)
            {
                return;
            }

            Destroy(m_sprayAudioSource.gameObject);
            m_sprayAudioSource = null;
        }
    }

    /// <summary>
    /// Unearned and Earned share the badge page. Done and any unlisted value return null, which
    /// means no page.
    /// </summary>
    private GameObject FetchGameObjectFromState(State state)
    {
        switch (state)
        {
            case State.Nutrients:
                return m_pageNutrients.gameObject;
            case State.Unearned:
            case State.Earned:
                return m_pageBadge.gameObject;
            case State.Source:
                return m_pageSource.gameObject;
            case State.Rate:
                return m_pageRate.gameObject;
            case State.Time:
                return m_pageTime.gameObject;
            case State.Place:
                return m_pagePlace.gameObject;
            default:
                return null;
        }
    }

    /// <summary>
    /// The current page is switched on first and then skipped in the loop. This matters because
    /// Unearned and Earned return the same object: without the check, reaching the other badge
    /// state in the loop would switch the current page off again. For Done, every page ends
    /// inactive.
    /// </summary>
    public void RefreshPages()
    {
        var currentPage = FetchGameObjectFromState(currentState);
        if (currentPage != null)
        {
            currentPage.SetActive(true);
        }
        foreach (State value in Enum.GetValues(typeof(State)))
        {
            var page = FetchGameObjectFromState(value);
            if (page != null && page != currentPage)
            {
                page.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Each game state calls its page's SetupGame, which hides Continue until that game is solved.
    /// The badge page receives the state so that only Earned animates.
    /// </summary>
    public void SetupCurrentPage()
    {
        switch (currentState)
        {
            case State.Nutrients:
                break;
            case State.Unearned:
            case State.Earned:
                m_pageBadge.SetupGame(currentState);
                break;
            case State.Source:
                m_pageSource.SetupGame();
                break;
            case State.Rate:
                m_pageRate.SetupGame();
                break;
            case State.Time:
                m_pageTime.SetupGame();
                break;
            case State.Place:
                m_pagePlace.SetupGame();
                break;
            // Done closes the window, which restores world time, and then opens the nutrients
            // mini-game with best practice and the crop's first application. This step is skipped
            // when no crop info was given.
            case State.Done:
                HideWindow();
                if (m_cropInfo == null) break;
                InGameRoot.Instance.m_cropMiniGameNutrients.Show(
                    m_worldObject, 
                    Crop.SoilNutrientsPractice.Best,
                    m_cropInfo,
                    m_cropInfo.m_firstNutrientsApplication,
                    true
                );
                break;
            default:
                break;
        }

        RefreshRightLabels();

        // Tweens to the new state's step sprite over 0.25 seconds.
        HOTween.To(
            m_progressBarSprite,
            0.25f,
            new TweenParms().Prop("spriteName", currentState.ProgressBarSpriteName()).Ease(EaseType.EaseInSine)
        );
    }

    /// <summary>
    /// All four labels are reset to grey and shown, then the label for the current game turns
    /// green. On Nutrients, the badge states and Done, all four labels are hidden instead.
    /// </summary>
    public void RefreshRightLabels()
    {
        var labels = new List<UILabel>
        {
            m_rightSourceLabel,
            m_rightRateLabel,
            m_rightTimeLabel,
            m_rightPlaceLabel
        };
        foreach (var label in labels)
        {
            label.gameObject.SetActive(true);
            label.color = (Color)new Color32(192, 200, 208, 255);
        }

        var greenColor = new Color32(23, 165, 85, 255);
        switch (currentState)
        {
            case State.Source:
                m_rightSourceLabel.color = greenColor;
                break;
            case State.Rate:
                m_rightRateLabel.color = greenColor;
                break;
            case State.Time:
                m_rightTimeLabel.color = greenColor;
                break;
            case State.Place:
                m_rightPlaceLabel.color = greenColor;
                break;
            default:
                foreach (var label in labels)
                {
                    label.gameObject.SetActive(false);
                }
                break;
        }
    }
}

public static class InGameCropFourRsWindowStateExtensions
{
    /// <summary>
    /// Lists the values, skips up to the given state, skips that state too and takes the next one;
    /// for Place this gives Earned. Done has no successor, so First throws
    /// InvalidOperationException.
    /// </summary>
    public static InGameCropFourRsWindow.State Next(this InGameCropFourRsWindow.State state)
    {
        return Enum.GetValues(typeof(InGameCropFourRsWindow.State))
            .Cast<InGameCropFourRsWindow.State>()
            .SkipWhile(e => e != state)
            .Skip(1)
            .First();
    }

    /// <summary>
    /// Done falls to the default and reuses the first step's sprite.
    /// </summary>
    public static string ProgressBarSpriteName(this InGameCropFourRsWindow.State state)
    {
        switch (state)
        {
            case InGameCropFourRsWindow.State.Nutrients:
                return "4r_step_01";
            case InGameCropFourRsWindow.State.Unearned:
                return "4r_step_02";
            case InGameCropFourRsWindow.State.Source:
                return "4r_step_03";
            case InGameCropFourRsWindow.State.Rate:
                return "4r_step_04";
            case InGameCropFourRsWindow.State.Time:
                return "4r_step_05";
            case InGameCropFourRsWindow.State.Place:
                return "4r_step_06";
            case InGameCropFourRsWindow.State.Earned:
                return "4r_step_07";
            default:
                return "4r_step_01";
        }
    }
}
