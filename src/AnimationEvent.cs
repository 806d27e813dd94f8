/*
 * Plays a named sound through the shared SoundManager, passing explicit arguments for one scream
 * clip, and can hide its own GameObject.
 */
using UnityEngine;

public class AnimationEvent : MonoBehaviour {

    public void Play(string name)
    {
        if (name.CompareTo("sound_effect_ending_male_scream") == 0)
        {
            SoundManager.instance.Play(name, false, 1f, 0.5f);
        }
        else
            SoundManager.instance.Play(name);
    }
    public void Deactive()
    {
        gameObject.SetActive(false);
    }

}
