/*
 * Ends an object's use a set time after it is enabled. It either destroys the object, hides it
 * through a delayed Invoke, or, when a laser LineRenderer is assigned, runs a laser sequence. That
 * sequence shakes the camera, damages a player in range once, waits activeTime, then shrinks the
 * beam before hiding.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoDeactive : MonoBehaviour {

    public bool isAutoDeactive = true;
    public bool isAutoDestroy;
    public float activeTime = 1f;

    [Header("Lazer")]
    public LineRenderer lr_Lazer;
    public Transform ts_LazerEnd;

    private void OnEnable()
    {
        // Destruction takes priority, so isAutoDeactive and the laser are ignored when it is set.
        if(isAutoDestroy)
        {
            Destroy(gameObject, activeTime);
            return;
        }

        if (!isAutoDeactive) return;

        if(lr_Lazer != null)
        {
            StartCoroutine(LazerDeactiveCoroutine());
        }
        else
        {
            Invoke("Deactive", activeTime);
        }
        
    }

    public void Deactive()
    {
        gameObject.SetActive(false);
    }

    IEnumerator LazerDeactiveCoroutine()
    {
        float t = 0f;
        float lazerDeactiveTime = 0.5f;
         lr_Lazer.widthMultiplier = 10f;
        ts_LazerEnd.localScale = Vector3.one * 0.25f;
        float w = 10f;

        GameManager.instance.cameraController.Shake(0.2f);

        // Sweeps a 0.5-radius circle 0.5 units upward against the Player layer only, so damage is
        // dealt once, at enable time.
        RaycastHit2D hit = Physics2D.CircleCast(transform.position, 0.5f, Vector2.up, 0.5f, 1 << LayerMask.NameToLayer("Player"));
        if(hit.collider != null)
        {
            hit.collider.GetComponent<PlayerController>().HitDamage(HIT.NORMAL, 1);
        }

        yield return new WaitForSeconds(activeTime);

        while(t < lazerDeactiveTime)
        {
            w= Mathf.Lerp(w, 0f, t * Time.deltaTime * 30f);
            ts_LazerEnd.localScale = Vector3.one * Mathf.Lerp(0.25f, 0f, t * Time.deltaTime * 30f);
            lr_Lazer.widthMultiplier = w;

            t += Time.deltaTime;

            yield return null;
        }

        Deactive();
    }
}
