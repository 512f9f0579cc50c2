/*
 * Runs a scene-persistent singleton that owns the audio sources for four music layers, two menu
 * clicks and two interaction channels. It applies the on/off options from GameState at Start and
 * whenever the update methods are called again. Each interaction channel plays one-shot clips and
 * can be faded by a coroutine whose handle is kept. A new play on that channel cancels the running
 * fade first.
 */
using System.Collections.Generic;

using UnityEngine;

public class AudioManager : MonoBehaviour
{
    // Structures
    [System.Serializable]
    public class Note
    {
        public int note;
        public float volume = 1.0f;
    }

    [System.Serializable]
    public class Melody
    {
        public List<Note> notes = new List<Note>();
    }
    // ~Structures

    #region Instantiation

    private static AudioManager instance = null;

    /// <summary>
    /// Lazily finds an AudioManager in the scene and caches it. Returns null if none exists.
    /// </summary>
    public static AudioManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (AudioManager)GameObject.FindObjectOfType(typeof(AudioManager));
            }

            return instance;
        }
    }

    #endregion

    #region Unity Interface

    void Awake()
    {
        //Check if another instance already exists
        if (Instance != this)
        {
            //If so, destroy this one and return
            Destroy(gameObject);
            return;
        }
        else
        {
            //If not, keep this one across scene loads
            DontDestroyOnLoad(gameObject);
        }
    }

    // Use this for initialization
    void Start ()
    {
        // Applies the stored options once at startup. Later option changes take effect only when
        // these methods are called again.
        this.UpdateSoundOnOff();
        this.UpdateMusicOnOff();
	}

	// Update is called once per frame
	void Update ()
    {
		
	}

    #endregion

    #region Settings

    // Music
    [Header("Music")]
    [SerializeField]
    private AudioSource musicMain;
    [SerializeField]
    private AudioSource musicSyncThunder;
    [SerializeField]
    private AudioSource musicSyncWaves;
    [SerializeField]
    private AudioSource musicSyncChimes;

    // Menu
    [Header("Menu Sounds")]
    [SerializeField]
    private AudioSource menuClick;
    [SerializeField]
    private AudioSource tutorialClick;

    // Interaction
    [Header("Interaction Sounds")]
    [SerializeField]
    private AudioSource interactionSoundsA;
    [SerializeField]
    private AudioSource interactionSoundsB;

    // Coroutines
    Coroutine fadeInteractionSoundsA;
    Coroutine fadeInteractionSoundsB;

    /// <summary>
    /// Disabling the components silences the two interaction channels and the menu click. The
    /// tutorial click and the music sources are not affected by this toggle.
    /// </summary>
    public void UpdateSoundOnOff()
    {
       if (GameState.Instance.optionsState.soundOn == true)
        {
            this.interactionSoundsA.enabled = true;
            this.interactionSoundsB.enabled = true;
            this.menuClick.enabled = true;
        }
        else
        {
            this.interactionSoundsA.enabled = false;
            this.interactionSoundsB.enabled = false;
            this.menuClick.enabled = false;
        }
    }

    /// <summary>
    /// Plays all four music sources in the same frame so the layered tracks start in step. Calling
    /// this while they are already playing restarts them from the beginning.
    /// </summary>
    public void UpdateMusicOnOff()
    {
        if (GameState.Instance.optionsState.musicOn == true)
        {
            this.musicMain.Play();
            this.musicSyncThunder.Play();
            this.musicSyncWaves.Play();
            this.musicSyncChimes.Play();
        }
        else
        {
            this.musicMain.Stop();
            this.musicSyncThunder.Stop();
            this.musicSyncWaves.Stop();
            this.musicSyncChimes.Stop();
        }
    }

    /// <summary>
    /// These accessors let callers mix each music layer separately. Unity keeps AudioSource volume
    /// within 0 to 1.
    /// </summary>
    public float GetMusicMainVolume()
    {
        return this.musicMain.volume;
    }

    public void SetMusicMainVolume(float volume)
    {
        this.musicMain.volume = volume;
    }

    public float GetMusicSyncThunderVolume()
    {
        return this.musicSyncThunder.volume;
    }

    public void SetMusicSyncThunderVolume(float volume)
    {
        this.musicSyncThunder.volume = volume;
    }

    public float GetMusicSyncWavesVolume()
    {
        return this.musicSyncWaves.volume;
    }

    public void SetMusicSyncWavesVolume(float volume)
    {
        this.musicSyncWaves.volume = volume;
    }

    public float GetMusicSyncChimesVolume()
    {
        return this.musicSyncChimes.volume;
    }

    public void SetMusicSyncChimesVolume(float volume)
    {
        this.musicSyncChimes.volume = volume;
    }
    #endregion

    #region Sounds

    // Menu
    public void PlayMenuClick()
    {
        this.menuClick.Play();
    }
    
    public void PlayTutorialClick()
    {
        this.tutorialClick.Play();
    }

    // Interaction
    public void PlayInteractionSoundsA(AudioClip clip, float volume = 1.0f, float pitch = 1.0f)
    {
        // A fade still running on this channel would otherwise go on acting on the source whose
        // volume is set below.
        SelfCareUtil.TryStopCoroutine(this, this.fadeInteractionSoundsA);

        this.interactionSoundsA.volume = volume;
        this.interactionSoundsA.pitch = pitch;
        // PlayOneShot layers clips on the one source, so rapid calls overlap rather than cut each
        // other off. The volume and pitch set above apply to every clip still sounding on it.
        this.interactionSoundsA.PlayOneShot(clip);
    }

    public void PlayInteractionSoundsB(AudioClip clip, float volume = 1.0f, float pitch = 1.0f)
    {
        SelfCareUtil.TryStopCoroutine(this, this.fadeInteractionSoundsB);

        this.interactionSoundsB.volume = volume;
        this.interactionSoundsB.pitch = pitch;
        this.interactionSoundsB.PlayOneShot(clip);
    }

    public void FadeInteractionSoundsA(float duration)
    {
        // The handle is kept so the next PlayInteractionSoundsA can cancel this fade. Starting a
        // second fade overwrites the handle of the first.
        this.fadeInteractionSoundsA = StartCoroutine(SelfCareUtil.FadeAudio(this.interactionSoundsA, duration));
    }

    public void FadeInteractionSoundsB(float duration)
    {
        this.fadeInteractionSoundsB = StartCoroutine(SelfCareUtil.FadeAudio(this.interactionSoundsB, duration));
    }
    #endregion
}
