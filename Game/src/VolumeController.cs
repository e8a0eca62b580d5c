/*
 * Drives the global AudioListener volume in steps of 0.1, clamped to 0..1, and stores it in
 * PlayerPrefs as an integer from 0 to 10. All callers share one Instance.
 */
using UnityEngine;

public class VolumeController
{
    private const string VolumeKey = "Volume";
    private const float adjustValue = 0.1f;
    public static readonly VolumeController Instance = new VolumeController();
    public void LoadPlayerPref()
    {
        // A missing pref defaults to 10, which is full volume (1.0).
        AudioListener.volume = GetFloatVolume(PlayerPrefs.GetInt(VolumeKey, 10));
    }

    public void SavePlayerPref()
    {
        PlayerPrefs.SetInt(VolumeKey, GetIntVolume(AudioListener.volume));
        PlayerPrefs.Save();
    }

    public float GetVolumeLevel()
    {
        return AudioListener.volume;
    }

    public float GetVolumeLevelAsInt()
    {
        // Scales the volume to a percentage: 0.7 becomes GetIntVolume(7) = (int)70.1 = 70.
        return GetIntVolume(GetVolumeLevel() * 10);
    }

    public void VolumeUp() 
    {
        AudioListener.volume = Mathf.Clamp01(AudioListener.volume + adjustValue);
    }

    public void VolumeDown() 
    {
        AudioListener.volume = Mathf.Clamp01(AudioListener.volume - adjustValue);
    }

    private static int GetIntVolume(float volumeFloat)
    {
        // Adding 0.1 before truncating absorbs float drift: a volume of 0.6999 still gives
        // (int)7.099 = 7.
        return (int)(volumeFloat * 10 + adjustValue);
    }

    private static float GetFloatVolume(int volumeInt)
    {
        return volumeInt * adjustValue;
    }
}
