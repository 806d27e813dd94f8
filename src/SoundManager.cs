using UnityEngine;

/// <summary>
/// Plays the game's sound effects and background music by clip name. A name with no clip plays
/// nothing.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    public AudioClip[] arrClip;
    public AudioSource source_Effect;
    public AudioSource source_BGM;

    void Awake()
    {
        if (instance == null)
            instance = this;
    }

    AudioClip GetClip(string name)
    {
        for (int i = 0; i < arrClip.Length; i++)
        {
            if (arrClip[i].name == name)
                return arrClip[i];
        }
        return null;
    }

    public void Play(string name, bool isLoop = false, float volume = 1f, float pitch = 1f)
    {
        AudioClip clip = GetClip(name);
        if (clip == null)
            return;

        source_Effect.clip = clip;
        source_Effect.loop = isLoop;
        source_Effect.volume = volume;
        source_Effect.pitch = pitch;
        source_Effect.Play();
    }

    /// <summary> Plays one of the clips named baseName followed by a number, picked at random. </summary>
    public void PlayRandom(string baseName, bool isLoop)
    {
        int count = 0;
        while (GetClip(baseName + (count + 1)) != null)
            count++;

        if (count > 0)
            Play(baseName + Random.Range(1, count + 1), isLoop);
    }

    public void PlayBGM(string name)
    {
        AudioClip clip = GetClip(name);
        if (clip == null)
            return;

        source_BGM.clip = clip;
        source_BGM.loop = true;
        source_BGM.Play();
    }

    public void StopBGM()
    {
        source_BGM.Stop();
    }
}
