/*
 * Sets the sprite renderer's sprite to the arrSprite entry for GameManager's current towerCount
 * when Initialize is called after Awake.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteRendererInitialize : MonoBehaviour
{
    public Sprite[] arrSprite;

    private SpriteRenderer sr;

    private void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    public void Initialize()
    {
        sr.sprite = arrSprite[GameManager.instance.towerCount];
    }
}
