/*
 * Abstract base for fighters. Start subscribes Initialize to both game-start events and advances
 * the animator by a random amount. Subclasses implement Initialize, Attack, HitDamage and Death
 * and write _currentHP, which others read through currentHP. Pause and Resume freeze and restore
 * the animator speed and the rigidbody velocity. ShowDamageText spawns a pooled floating number.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class CharacterController : MonoBehaviour
{
    #region Variables
    [Header("Character Controller")]
    public Animator animator;
    public Rigidbody2D rb;

    public float hp = 1f;
    /// <summary>
    /// Written by subclasses; currentHP exposes it read-only.
    /// </summary>
    protected float _currentHP;
    public float currentHP
    {
        get
        {
            return _currentHP;
        }
    }

    public float attackPower = 1f;
    public int attackCount = 1;
    public float moveSpeed = 1f;
    public float addMoveSpeed = 0.018f;

    public bool isMoving;
    public float targetMoveSpeed;

    /// <summary>
    /// Sorting order cycles through 500 to 599, so each new damage number draws above the previous
    /// ones until it wraps.
    /// </summary>
    int damageTextLayer = 500;
    Vector2 beforeVelocity;

    public bool isPause;
    #endregion

    #region Functions
    protected virtual void Start()
    {
        targetMoveSpeed = moveSpeed;

        GameManager.instance.event_GameStart += Initialize;
        GameManager.instance.event_InfinityGameStart += Initialize;
        if (animator != null)
        {
            // Advancing by a random 0 to 1 seconds desynchronises the animations of instances
            // spawned together.
            animator.Update(Random.Range(0f, 1f));
        }
    }
    public abstract void Initialize();
    public abstract void Attack();
    public virtual void SetAttack() { }
    public abstract bool HitDamage(HIT hit, float damage);
    public abstract void Death();

    public virtual void Stop(Vector3 pos) { }
    public virtual void Push() { }

    public virtual void Pause()
    {
        isPause = true;
        if(animator != null)
        {
            animator.speed = 0;
        }
        // Velocity is saved before zeroing, so Resume can restore the motion the character had
        // when paused.
        beforeVelocity = rb.velocity;
        rb.velocity = Vector2.zero;
    }
    public virtual void Resume()
    {
        isPause = false;
        if (animator != null)
        {
            animator.speed = 1;
        }
        rb.velocity = beforeVelocity;
    }

    public void ShowDamageText(float damage, bool isCritical)
    {
        var damageEffect = PoolManager.instance.ActivateObject("DamageEffect");

        if (damageEffect != null)
        {
            damageEffect.position = transform.position + Vector3.up * Random.Range(1, 1.5f) + Vector3.right * Random.Range(-0.5f, 0.5f);

            var text = damageEffect.GetComponentInChildren<TextMeshPro>();
            if (text != null)
            {
                text.sortingOrder = damageTextLayer;
                damageTextLayer++;
                if (damageTextLayer >= 600)
                {
                    damageTextLayer = 500;
                }
                // Floored for display, so 12.9 shows as 12.
                text.text = Mathf.Floor(damage).ToString();
                // Critical hits show in orange at 5.5 size; normal hits show in white at 3.
                text.color = (isCritical) ? new Color(1f, 0.64705882352f, 0f) : Color.white;
                text.fontSize = (isCritical) ? 5.5f : 3f;
            }
        }
    }

    #endregion
}
