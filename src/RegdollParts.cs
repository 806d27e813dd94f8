/*
 * A ragdoll piece. When enabled, it takes its target renderer's sprite, position and rotation and
 * becomes a dynamic body under gravity, so it falls from where the body part was. On each game
 * start, Initialize stops it, turns gravity off, restores the local pose saved in Start, and shows
 * the sprite again in white.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class RegdollParts : MonoBehaviour
{
    public SpriteRenderer sr;
    public SpriteRenderer sr_Target;
    public Rigidbody2D rb;

    private Vector3 startPos;
    private Quaternion startRot;
    private Collider2D col;

    void Start()
    {
        // RequireComponent guarantees a Rigidbody2D exists. Start fetches it again even if one was
        // assigned in the inspector.
        rb = GetComponent<Rigidbody2D>();
        col = GetComponent<Collider2D>();

        // Saved only once, so every Initialize returns the part to the pose it had at its first
        // Start.
        startPos = transform.localPosition;
        startRot = transform.localRotation;

        GameManager.instance.event_GameStart += Initialize;
        GameManager.instance.event_InfinityGameStart += Initialize;
    }

    public void Initialize()
    {
        // bodyType stays Dynamic; only gravity is turned off, so the part stays put unless
        // something pushes it.
        rb.velocity = Vector2.zero;
        rb.gravityScale = 0f;

        transform.localPosition = startPos;
        transform.localRotation = startRot;

        sr.enabled = true;
        sr.color = Color.white;
    }

    /// <summary>
    /// OnEnable runs before Start on first activation, so any components still null are fetched
    /// here.
    /// </summary>
    private void OnEnable()
    {
        if(rb == null)
        {
            rb = GetComponent<Rigidbody2D>();
        }

        if (col == null)
        {
            col = GetComponent<Collider2D>();
        }

        if(sr == null)
        {
            sr = GetComponent<SpriteRenderer>();
        }

        if (sr_Target != null)
        {
            // sr is used here without a null check, so a SpriteRenderer must be found whenever
            // sr_Target is set.
            sr.sprite = sr_Target.sprite;
        }

        if (sr != null)
        {
            sr.enabled = true;
        }

        rb.gravityScale = 1.0f;
        rb.bodyType = RigidbodyType2D.Dynamic;

        if (col != null)
        {
            col.enabled = true;
        }

        if (sr_Target != null)
        {
            // The world position is copied but the rotation is local, so the rotations match only
            // when both parents are rotated alike.
            transform.position = sr_Target.transform.position;
            transform.localRotation = sr_Target.transform.localRotation;
        }
    }
}
