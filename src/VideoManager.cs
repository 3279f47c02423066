/*
 * Keeps one VideoManager, found or created on demand, that survives scene loads when it sits at
 * the root. PlayFullScreenMovie logs an analytics event, stores the url and callback in static
 * fields, and starts a coroutine on the Game instance. The coroutine waits two frames, calls the
 * callback with false and clears the url. The alert-result handlers read a leading 0 or 1 from the
 * reply and either report no playback or go to the download step.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;
public class VideoManager : Base {

	public delegate void VideoPlayBackFinishedDelegate(bool didPlayVideo);
	private static VideoPlayBackFinishedDelegate m_videoPlayBackFinishedDelegate;

	private static string m_url = string.Empty;

    private static VideoManager m_instance = null;
    /// <summary>
    /// An existing component in the scene is used first; a new VideoManager object is created only
    /// when none is found.
    /// </summary>
    public static VideoManager Instance { 
        get {
                if (m_instance == null){
                    m_instance = GameObject.FindObjectOfType(typeof(VideoManager)) as VideoManager;
                    if (m_instance == null){
                        GameObject go = new GameObject("VideoManager");
                        m_instance = go.AddComponent<VideoManager>();
                    }
                }
                return m_instance; 
        } 
    }

    /// <summary>
    /// Clearing the static reference on quit and on destroy stops Instance from returning a
    /// destroyed object, so the next access searches again.
    /// </summary>
    private void OnApplicationQuit() {
        m_instance = null;
    }

	public override void Awake() {
		base.Awake();

		// DontDestroyOnLoad applies only to root objects, so an instance placed under a parent
		// stays tied to its scene.
		if( transform.parent == null ) {
			DontDestroyOnLoad( gameObject );
		}
	}

	public override void OnDestroy() {
		base.OnDestroy();
        m_instance = null;
	}

	public static void PlayFullScreenMovie( string url, VideoPlayBackFinishedDelegate videoPlayBackFinishedDelegate ) {

		AnalyticsManager.LogEventWithParameter( "play_fullscreen_movie", "movie", url);
		m_url = url;
		m_videoPlayBackFinishedDelegate = videoPlayBackFinishedDelegate;
		// The coroutine runs on Game's MonoBehaviour because a static method has no component of
		// its own to start it.
		Game.Instance.StartCoroutine(PlayFullScreenMovieCoroutine());
	}

	private static IEnumerator PlayFullScreenMovieCoroutine() {
		
		bool didPlayVideo = false;
		
		Debug.Log("PlayFullScreenMovieCoroutine: url:" + m_url + "     didPlayVideo:" + didPlayVideo);
		yield return new WaitForEndOfFrame();
		
		yield return new WaitForEndOfFrame();
		
		if(m_videoPlayBackFinishedDelegate != null) {
			m_videoPlayBackFinishedDelegate(didPlayVideo);
		}
		m_url = string.Empty;
	}
	private static void DownloadAndCacheVideo() {
	}
	private void DownloadFileSuccess(string data) {
		Game.Instance.StartCoroutine(PlayFullScreenMovieCoroutine());
	}
	private void DownloadFileFailure(string data) {
	}
	private static bool HasVideoStoredInDocuments(string path) {
		return false;
		
	} 
	private static bool HasVideoStoredInStreamingAssets(string path) {
		
		string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, path);
		if(File.Exists(filePath)) {
			return true;
		}
		
		return false;
	}

	private static void ShowDownloadVideoPrompt() {
		
	}
	
	private void DownloadPromptAlertViewResult(string data) {
		// A reply beginning with "0" reports no playback to the callback, "1" goes to the download
		// step, and anything else is ignored.
		if(data.StartsWith("0")) {
			if(m_videoPlayBackFinishedDelegate != null) {
				m_videoPlayBackFinishedDelegate(false);
			}
		}
		else if(data.StartsWith("1")) {
			DownloadAndCacheVideo();
		}
	}
	private void DownloadFailedAlertViewResult(string data) {
		if(data.StartsWith("0")) {
			if(m_videoPlayBackFinishedDelegate != null) {
				m_videoPlayBackFinishedDelegate(false);
			}
		}
		else if(data.StartsWith("1")) {
			DownloadAndCacheVideo();
		}
	}
}
