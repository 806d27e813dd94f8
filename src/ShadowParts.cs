/*
 * Mirrors a target sprite part, as a shadow. On enable it copies the target's sprite and
 * transform. Every LateUpdate it follows ts_Target if that is set, and otherwise follows target.
 * Position and scale are copied as local values but rotation as world, so the copy lines up only
 * when both parents are laid out alike.
 */
using UnityEngine;

public class ShadowParts : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public SpriteRenderer target;
    public Transform ts_Target;

    private void OnEnable()
    {
        if(target != null)
        {
            spriteRenderer.sprite = target.sprite;
            transform.localPosition = target.transform.localPosition;
            transform.rotation = target.transform.rotation;
            transform.localScale = target.transform.localScale;
        }
    }

    /// <summary>
    /// LateUpdate runs after this frame's animation has moved the targets, so the copy does not lag
    /// a frame. If ts_Target is null, target must be set, or the else branch throws every frame.
    /// </summary>
    private void LateUpdate()
    {
        if (ts_Target != null)
        {
            transform.localPosition = ts_Target.localPosition;
            transform.rotation = ts_Target.rotation;
            transform.localScale = ts_Target.localScale;
        }
        else
        {
            transform.localPosition = target.transform.localPosition;
            transform.rotation = target.transform.rotation;
            transform.localScale = target.transform.localScale;
        }
    }
}
