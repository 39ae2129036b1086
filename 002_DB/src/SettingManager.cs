/*
 * Keeps the music, effects and environment switches in one lazily created instance, loads them
 * from PlayerPrefs in Init and writes all of them back whenever one changes. Each property setter
 * does nothing when the value is unchanged. Otherwise it stores the field, saves and raises
 * OnSettingChanged.
 */
using UI;
using UnityEngine;

public class SettingManager
{
    private static SettingManager _instance;
    public static SettingManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SettingManager();
            }
            return _instance;
        }
    }

    private bool _isMusicOff = false;
    private bool _isSFXOff = false;
    private bool _isEnvironmentOff = false;

    public event System.Action OnSettingChanged;

    /// <summary>
    /// All three flags are written together with the setting_init marker, which tells Init that
    /// stored values exist; each flag is saved as 1 when the feature is off.
    /// </summary>
    private void Save()
    {
        PlayerPrefs.SetInt("setting_init", 1);
        PlayerPrefs.SetInt("music_play", _isMusicOff ? 1 : 0);
        PlayerPrefs.SetInt("sfx_play", _isSFXOff ? 1 : 0);
        PlayerPrefs.SetInt("environment", _isEnvironmentOff ? 1 : 0);
    }

    private void Notify()
    {
        if (OnSettingChanged != null)
        {
            OnSettingChanged();
        }
    }
    public bool IsSFXOff
    {
        get { return _isSFXOff; }
        set
        {
            if (_isSFXOff != value)
            {
                _isSFXOff = value;
                Save();
                Notify();
            }
        }
    }

    public bool IsMusicOff
    {
        get { return _isMusicOff; }
        set
        {
            if (_isMusicOff != value)
            {
                _isMusicOff = value;
                Save();
                Notify();
            }
        }
    }

    public bool IsEnvironmentOff
    {
        get { return _isEnvironmentOff; }
        set
        {
            if (_isEnvironmentOff != value)
            {
                _isEnvironmentOff = value;
                Save();
                Notify();
            }
        }
    }

    /// <summary>
    /// On first run the marker is missing and GetInt returns 0, so the environment default comes
    /// from the performance configuration through the property and is saved at once. Later runs
    /// read the fields directly, without notifying listeners.
    /// </summary>
    public void Init()
    {
        int inited = PlayerPrefs.GetInt("setting_init");
        if (inited > 0)
        {
            _isMusicOff = PlayerPrefs.GetInt("music_play") > 0;
            _isSFXOff = PlayerPrefs.GetInt("sfx_play") > 0;
            _isEnvironmentOff = PlayerPrefs.GetInt("environment") > 0;
        }
        else
        {
            IsEnvironmentOff = !PerformanceConfiguration.Instance.IsEnvironmentOn;
        }
    }
}
