/*
 * Controls the main chromatic-aberration effect and a dark overlay. Start subscribes Initialize to
 * both game-start events, which zero the intensity, and plays a one-second aberration fade.
 * PlayChromaticAberration enables the main post-processing behaviour, fades the intensity from 1
 * to 0 over the given time, then disables the behaviour again. SetBlur only toggles
 * obj_DarkScreen; PBehaviour_Popup is not used in this class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;

public class PostProcessingController : MonoBehaviour
{
	public PostProcessingBehaviour PBehaviour_Main;
	public PostProcessingBehaviour PBehaviour_Popup;
    public GameObject obj_DarkScreen;
    
	void Start ()
    {
        GameManager.instance.event_GameStart += Initialize;
        GameManager.instance.event_InfinityGameStart += Initialize;

        PlayChromaticAberration(1f);
    }

    public void Initialize()
    {
        // The settings are edited as a copy and written back to the profile; changing the copy
        // alone has no effect.
        var chromatic_setting_Main = PBehaviour_Main.profile.chromaticAberration.settings;
        chromatic_setting_Main.intensity = 0.0f;
        PBehaviour_Main.profile.chromaticAberration.settings = chromatic_setting_Main;
    }

    public void PlayChromaticAberration(float time)
    {
        StartCoroutine(ChromaticAberrationCoroutine(time));
    }

    IEnumerator ChromaticAberrationCoroutine(float time)
    {
        float t = 0.0f;
        PBehaviour_Main.enabled = true;

        var chromatic_setting_Main = PBehaviour_Main.profile.chromaticAberration.settings;

        while (t < time)
        {
            // For example, time 1 at t 0.25 gives intensity 0.75. If time is 0 or less, the loop
            // is skipped and only the final reset runs.
            chromatic_setting_Main.intensity = Mathf.Lerp(1.0f, 0.0f, t / time);
            PBehaviour_Main.profile.chromaticAberration.settings = chromatic_setting_Main;

            t += Time.deltaTime;
            yield return null;
        }

        chromatic_setting_Main.intensity = 0.0f;
        PBehaviour_Main.profile.chromaticAberration.settings = chromatic_setting_Main;
        PBehaviour_Main.enabled = false;
    }

    public void SetBlur(bool isOn)
    {
        obj_DarkScreen.SetActive(isOn);
    }
}
