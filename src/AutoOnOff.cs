/*
 * Blinks a target: it is shown on enable, then its active state flips every loopTime seconds until
 * this component is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoOnOff : MonoBehaviour {

    public GameObject obj_Target;

    public float loopTime = 1f;

    private void OnEnable()
    {
        obj_Target.SetActive(true);
        StartCoroutine(OnOffCoroutine());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }


    IEnumerator OnOffCoroutine()
    {
        // The wait is built once, so a loopTime change takes effect only on the next enable.
        WaitForSeconds wait = new WaitForSeconds(loopTime);
        while(true)
        {
            yield return wait;
            obj_Target.SetActive(!obj_Target.activeSelf);
        }
    }
}
