using System.Linq;
using UnityEngine;

/// <summary>
/// The game's audio: the background music, the system sounds and the sound list that SoundRef and the
/// fixed indices point into. Art is not shipped, so an empty list is filled with blank placeholder clips.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance { get; private set; }

    /// <summary>The highest index the code uses is 26.</summary>
    const int soundCount = 27;

    public AudioSource Bgm;
    public AudioSource SystemSound;
    public AudioClip[] sounds;

    public float CapooSoundVolume { get; private set; } = 1f;

    void Awake()
    {
        Instance = this;
        if (sounds == null || sounds.Length == 0)
            sounds = Enumerable.Range(0, soundCount).Select(i => AudioClip.Create("sound_" + i, 44100, 1, 44100, false)).ToArray();
    }

    void Start()
    {
        var setting = LocalDataRecord.RefreshLocalSystemSetting();
        Bgm.volume = setting.BgmVolumeSetting * 0.01f;
        SetCapooSoundVolume(setting.SoundEffectVolumeSetting * 0.01f);
    }

    /// <summary>Sets the system sounds and every character's sounds, those already out included.</summary>
    public void SetCapooSoundVolume(float volume)
    {
        CapooSoundVolume = volume;
        SystemSound.volume = volume;
        foreach (var view in FindObjectsOfType<CapooViewTutorial>())
            if (view.CapooSound != null)
                view.CapooSound.volume = volume;
    }
}
