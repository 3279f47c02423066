/*
 * Singleton that plays one-shot sound effects on temporary GameObjects and one crossfaded music
 * track, and that owns global pause and volume. Instance finds an existing AudioManager in the
 * scene or creates one. Awake resets the volumes and keeps a root object across scene loads.
 * ChangeMusicTrack fades the old track out and destroys it while a new AudioSource fades in, with
 * both coroutines running on Game.Instance. Music volume is applied to the track directly, which
 * ignores listener volume. Sound effect volume sets AudioListener.volume globally.
 */
using UnityEngine;
using System.Collections;

public class AudioManager : Base 
{
    public AudioClip m_defaultButtonAudioClip;
    public AudioClip m_defaultTutorialWindowAudioClip;

    /// <summary>
    /// Resolves lazily: when the field is null it searches the scene, and it creates a new
    /// GameObject only if no AudioManager exists.
    /// </summary>
    public static AudioManager Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = FindObjectOfType(typeof(AudioManager)) as AudioManager;
				if (m_instance == null)
				{
					GameObject obj = new GameObject("AudioManager");
					m_instance = obj.AddComponent<AudioManager>();
				}
			}
			return m_instance;
		}
	}
	
	void OnApplicationQuit()
	{
		// Cleared on quit, so the next Instance access searches the scene again.
		m_instance = null;
	}
    
    public override void Awake()
    {   
        base.Awake();

        // Both volumes go back to 1 on every Awake, overriding any value set before Awake ran.
        m_musicVolume = 1.0f;
        m_soundEffectVolume = 1.0f;
        m_isPaused = false;

        // Unity keeps only root GameObjects across scene loads, so a child manager stays tied to
        // its parent's lifetime.
        if(transform.parent == null)
            DontDestroyOnLoad(gameObject);
    }
    
    public override void OnDestroy() 
    {
        base.OnDestroy();        

        m_defaultButtonAudioClip = null;
        m_defaultTutorialWindowAudioClip = null;

        m_currentMusicTrack = null;
        // Clearing the static field lets the next Instance access find or create another manager.
        m_instance = null;
    }

    /// <summary>
    /// Besides pausing the listener, this pauses the music track explicitly. Repeated calls do
    /// nothing until Resume clears m_isPaused.
    /// </summary>
    public void Pause()
    {
        if (m_isPaused == false)
        {
            m_isPaused = true;

            if (m_currentMusicTrack != null)
            {
                m_currentMusicTrack.Pause();    
            }
            AudioListener.pause = true;
        }
    }

    public void Resume()
    {
        if (m_isPaused)
        {
            m_isPaused = false;

            if (m_currentMusicTrack != null)
            {
                m_currentMusicTrack.Play();
            }
            AudioListener.pause = false;
        }
    }
                
    /// <summary>
    /// Each call creates a child GameObject under the emitter, or under this manager, at the
    /// emitter's position. A non-looping source destroys itself after clip.length seconds. A
    /// looping source stays until the caller destroys it. A destroyed emitter counts as false here,
    /// so the sound falls back to the manager.
    /// </summary>
    public AudioSource Play(AudioClip clip, Transform emitter = null, bool loop = false, float volume = 1.0f, float pitch  = 1.0f) 
    {
        if (!emitter) 
        {
            emitter = transform;
        }
        GameObject source = new GameObject("Audio: " + clip.name);
        source.transform.position = emitter.position;
        source.transform.parent = emitter;
        
        AudioSource audioSource = source.AddComponent<AudioSource>();
        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.pitch = pitch;
        audioSource.loop = loop;
        audioSource.Play();
        if (!loop) 
        {
            Destroy (source, clip.length);
        }

        return audioSource;
    }
    
    public void ChangeMusicTrack(AudioClip clip, bool loop)
    {
        // Uses a 2 second fade out and a 2 second fade in.
        ChangeMusicTrack(clip, loop, 2.0f, 2.0f);
    }
    
    public void ChangeMusicTrack(AudioClip clip, bool loop, float fadeOutTime, float fadeInTime)
    {
        bool wasPlaying = false;
        
        // Asking for the clip that is already current does nothing, so it does not restart. A null
        // clip with a current track only fades that track out.
        if (m_currentMusicTrack != null && m_currentMusicTrack.clip == clip)
        {
            return;
        }
        
        if (m_currentMusicTrack != null)
        {
            // The old source is destroyed once its fade reaches 0. The coroutine runs on
            // Game.Instance, so Game must exist.
            Game.Instance.StartCoroutine(FadeOutAudioSourceCoroutine(m_currentMusicTrack, 0.0f, fadeOutTime, true));
            m_currentMusicTrack = null;
            wasPlaying = true;
        }
        
        if (clip != null)
        {        
            GameObject source = new GameObject("Music: " + clip.name);
            source.transform.position = transform.position;
            source.transform.parent = transform;
            
            m_currentMusicTrack = source.AddComponent<AudioSource>();
            m_currentMusicTrack.clip = clip;
            // Starts silent; the fade-in raises it to m_musicVolume. ignoreListenerVolume keeps
            // SoundEffectVolume from scaling the music.
            m_currentMusicTrack.volume = 0.0f;
            m_currentMusicTrack.loop = loop;
            m_currentMusicTrack.ignoreListenerVolume = true;
        }
        
        if (m_currentMusicTrack != null)
        {
            float startDelay = 0.0f;
            float fadeDuration = fadeInTime;
            
            if (wasPlaying)
            {
                // With a fadeOutTime of 2, the new track starts after 1 second and overlaps the
                // second half of the old track's fade-out.
                startDelay = fadeOutTime / 2.0f;
            }
            
            Game.Instance.StartCoroutine(FadeInAudioSourceCoroutine(m_currentMusicTrack, startDelay, fadeDuration, m_musicVolume));
        }
    }
    
    private IEnumerator FadeOutAudioSourceCoroutine(AudioSource audioSource, float delay, float fadeDuration, bool destroyOnFinish)
    {
        if (delay > 0.0f)
        {
            yield return new WaitForSeconds(delay);
        }
        
        float currentVolume = audioSource.volume;
        float destinationVolume = 0.0f;
        // Delta is the negative change in volume per second. Fading from 0.8 over 2 s gives -0.4
        // per second, scaled by deltaTime each frame and clamped at 0. A fadeDuration of 0 gives
        // negative infinity, which clamps to 0 in the first frame.
        float delta = (destinationVolume - currentVolume) / fadeDuration;
        
        while (currentVolume > destinationVolume)
        {
            currentVolume += delta * Time.deltaTime;
            
            if (currentVolume < destinationVolume)
            {
                currentVolume = destinationVolume;
            }
            
            audioSource.volume = currentVolume;
            yield return null;
        }
        
        if (destroyOnFinish)
        {
            Destroy(audioSource.gameObject);
        }
    }
    
    private IEnumerator FadeInAudioSourceCoroutine(AudioSource audioSource, float delay, float fadeDuration, float destinationVolume)
    {
        if (audioSource != null)
        {
            if (delay > 0.0f)
            {
                yield return new WaitForSeconds(delay);
            }
            
            // Play is called only on a source that isn't playing, so a source that already started
            // keeps its position.
            if (!audioSource.isPlaying)
            {
                audioSource.Play();
            }
            
            float currentVolume = audioSource.volume;
            // Fading from 0 to 1.0 over 2 s gives 0.5 per second.
            float delta = (destinationVolume - currentVolume) / fadeDuration;
            
            while (currentVolume < destinationVolume)
            {
                // The fade stops as soon as MusicVolume changes, because the setter has already
                // applied the new volume to the track.
                if (destinationVolume != m_musicVolume)
                {
                    yield break;
                }
                
                currentVolume += delta * Time.deltaTime;
                
                if (currentVolume > destinationVolume)
                {
                    currentVolume = destinationVolume;
                }
                
                audioSource.volume = currentVolume;
                yield return null;
            }
        }
    }
    
    public void PlayAfterDelay(AudioClip clip, float delay, Transform emitter = null, bool loop = false, float volume = 1.0f, float pitch  = 1.0f) 
    {
        // Runs on Game.Instance, so the delayed sound still plays after the caller is gone, as
        // long as Game exists.
        Game.Instance.StartCoroutine(PlayAfterDelayCoroutine(clip, delay, emitter, loop, volume, pitch));
    }
    
    private IEnumerator PlayAfterDelayCoroutine(AudioClip clip, float delay, Transform emitter, bool loop, float volume, float pitch)
    {
        if (delay > 0.0f)
        {
            yield return new WaitForSeconds(delay);
        }
        
        Play(clip, emitter, loop, volume, pitch);
    }
	
    public float MusicVolume
    { 
        get 
        {
            return m_musicVolume;
        } 
        set
        {
            // The value is clamped to 0 to 1, so 1.5 becomes 1. It applies to the current track at
            // once.
            m_musicVolume = Mathf.Clamp01(value);
            
            if (m_currentMusicTrack != null)
            {
                m_currentMusicTrack.volume = m_musicVolume;
            }
        }
    }
    
    public float SoundEffectVolume
    { 
        get
        {
            return m_soundEffectVolume;
        }
        set 
        {
            m_soundEffectVolume = Mathf.Clamp01(value);
            // Sets the global listener volume, which scales every source except the music track,
            // because that track ignores listener volume.
            AudioListener.volume = m_soundEffectVolume;
        }
    }
    
    public void PlayDefaultButtonClick()
    {
        if (m_defaultButtonAudioClip != null)
        {
            Play(m_defaultButtonAudioClip, null, false);
        }
    }
    
    public void PlayDefaultTutorialWindowSound()
    {
        Play(m_defaultTutorialWindowAudioClip, null, false);
    }
    
    /// <summary>
    /// True pauses and false plays the current track; m_isPaused and the listener are left
    /// unchanged.
    /// </summary>
    public void PauseMusicTrack(bool value)
    {
        if (value)
        {
            if (m_currentMusicTrack != null)
            {
                m_currentMusicTrack.Pause();    
            }
        }
        else
        {
            if (m_currentMusicTrack != null)
            {
                m_currentMusicTrack.Play();
            }
        }
    }
	
	private static AudioManager m_instance = null;
    
    // Audio Settings
    
    private AudioSource m_currentMusicTrack;
    private bool m_isPaused;
    
    /// <summary>
    /// Both volumes start at 1, the same value Awake sets.
    /// </summary>
    private float m_musicVolume = 1.0f;
    private float m_soundEffectVolume = 1.0f;
}
