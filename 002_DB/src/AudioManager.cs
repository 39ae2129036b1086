/*
 * Plays background music and one-shot sound effects through AudioSource components on its own
 * GameObject. Awake registers the instance, takes the existing AudioSource for music and
 * subscribes to setting changes, so toggling music starts, resumes or stops it. Each sound effect
 * gets a new AudioSource keyed by name in saPair, and Update removes the ones that have finished.
 * Effect clips are reused from audioCache. Music loads asynchronously, and the previously loaded
 * music asset is unloaded once the new one plays.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UI;
using DevSettings;

public class AudioManager : MonoBehaviour
{
    private const string sfxPath = "Audio/SFX/";
    private const string bgmPath = "Audio/BGM/";
    private AudioSource BGMAudioSource;
    /// <summary>
    /// One playing source per sound name; while a name is present, another play of it is refused
    /// until it finishes or is stopped.
    /// </summary>
    private Dictionary<string, AudioSource> saPair;
    private FrequencyCache<AudioClip> audioCache;
    /// <summary>
    /// Last requested music name, kept even while music is off so it can be started when music is
    /// turned back on.
    /// </summary>
    private string musicName;

    [DevSetting("Mute Sound")]
    private static bool devMuteSound = false;

    List<string> deleteSA = new List<string>();

    static private AudioManager _instance = null;

    /// <summary>
    /// Returns the instance set in Awake, or searches the scene for one; with none present it
    /// throws ArgumentException.
    /// </summary>
    static public AudioManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(AudioManager)) as AudioManager;
                if (_instance == null)
                {
                    throw new ArgumentException("lost of audio manager");
                }
            }
            return _instance;
        }
    }

    public bool IsEnabled
    {
        get
        {
            return true;
        }
    }

    void Awake()
    {
        _instance = this;

        BGMAudioSource = gameObject.GetComponent<AudioSource>();

        saPair = new Dictionary<string, AudioSource>(2);
        audioCache = new FrequencyCache<AudioClip>(5, null);

        SettingManager.Instance.OnSettingChanged += OnSettingChangeHandler;
    }

    public void Dispose()
    {
        // Removes the handler added in Awake.
        SettingManager.Instance.OnSettingChanged -= OnSettingChangeHandler;
    }

    private void OnSettingChangeHandler()
    {
        // With music on, a stopped source either resumes its kept clip or, if StopCurrentBGM
        // cleared it, reloads the last requested music by name. Turning music off only stops
        // playback and keeps the clip for a later resume.
        if (!SettingManager.Instance.IsMusicOff)
        {
            if (!BGMAudioSource.isPlaying)
            {
                if (BGMAudioSource.clip == null)
                {
                    if (!string.IsNullOrEmpty(musicName))
                    {
                        PlayBGM(musicName);
                    }
                }
                else
                {
                    BGMAudioSource.Play();
                }
            }
        }
        else
        {
            BGMAudioSource.Stop();            
        }
    }

    void Update()
    {
        UpdateSounds();
    }

    private void UpdateSounds()
    {
        if (saPair.Count == 0)
        {
            return;
        }
        // Finished sources are collected first and removed afterwards, since a Dictionary cannot
        // be changed while it is being enumerated.
        deleteSA.Clear();

        var it = saPair.GetEnumerator();
        while (it.MoveNext())
        {
            if (!it.Current.Value.isPlaying)
            {
                Destroy(it.Current.Value);
                deleteSA.Add(it.Current.Key);
            }
        }

        var del = deleteSA.GetEnumerator();
        while (del.MoveNext())
        {
            saPair.Remove(del.Current);
        }
    }

    public void StopAndPlaySound(string soundName)
    {
        // Stopping first removes the name from saPair, which would otherwise make PlaySound return
        // at once.
        StopSound(soundName);
        PlaySound(soundName);
    }

    public void PlaySound(string soundName)
    {
        // Returns without playing when effects are off, the name is already playing, the audio
        // table is missing, the name has no entry, or the clip fails to load.
        if (SettingManager.Instance.IsSFXOff)
        {
            return;
        }

        if (saPair.ContainsKey(soundName))
        {
            return;
        }

        if (ConfigManager.inst.DB_Audio == null) return;

        AudioClip clip = null;

        // A cache hit skips both the table lookup and the synchronous load.
        if (!audioCache.TryGetObject(soundName,out clip))
        {
            AudioData data = ConfigManager.inst.DB_Audio.GetData(soundName);
            if (data == null)
            {
                return;
            }

            //Load the clip synchronously
            clip = AssetManager.Instance.HandyLoad(data.fullname, (System.Type)null) as AudioClip;
            if (clip == null)
            {
                return;
            }

            this.audioCache.AddObject(soundName, clip);
        } 

        // Each play adds its own non-looping AudioSource; UpdateSounds destroys it once it stops.
        AudioSource pl = gameObject.AddComponent<AudioSource>();
        pl.clip = clip;
        pl.loop = false;
        pl.Play();

        saPair.Add(soundName, pl);

    }

    public void StopSound(string soundName)
    {
        AudioSource audioSource = null;
        if (saPair.TryGetValue(soundName, out audioSource))
        {
            audioSource.Stop();
            Destroy(saPair[soundName]);
            saPair.Remove(soundName);
        }
    }

    private string oldBGM;
    public void PlayBGM(string bgmName)
    {
        // The name is recorded before the music-off check so the settings handler can start it
        // later.
        musicName = bgmName;
        if (SettingManager.Instance.IsMusicOff)
        {
            return;
        }

        if (null == BGMAudioSource)
        {
            throw new ArgumentException("lost of audio source for bgm");
        }

        AudioData data = ConfigManager.inst.DB_Audio.GetData(bgmName);

        if (null == data)
        {
            return;
        }

        // On a successful load the new clip plays, then the asset path loaded before it is
        // unloaded and this path is remembered for the next switch. A failed load leaves the
        // current music untouched.
        AssetManager.Instance.LoadAsync(data.fullname, (obj, ret) =>
        {
            if (ret)
            {
                BGMAudioSource.clip = obj as AudioClip;
                BGMAudioSource.Play();
                
                if (oldBGM != null)
                {
                    AssetManager.Instance.UnLoadAsset(oldBGM);
                }
                oldBGM = data.fullname;
            }
        }); 
    }

    public void StopCurrentBGM()
    {
        BGMAudioSource.Stop();
        // Clearing the clip makes the settings handler reload by name instead of resuming.
        BGMAudioSource.clip = null;
    }
	
}
