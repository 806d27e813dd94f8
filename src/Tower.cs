/*
 * Builds a tower from a fixed pool of Floor children and recycles them as the player climbs. The
 * last Floor child is reserved for the boss floor. The others form a ring that SetNextFloor walks
 * with floorRepeatCount: it prepares the floor ahead, clears monsters on an earlier slot and moves
 * an old floor to the top. Initialize runs on either game-start event; it resets that counter,
 * picks sprites for the current tower and floor band, and lays floors out from floorCount upward,
 * with monster HP growing by floor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tower : MonoBehaviour
{
    public Floor[] arrFloor;
    public GameObject obj_Blind;
    public GameObject obj_BlindWhite;
    public GameObject obj_UnderFloorImage;

    [Header("Bottom Parts")]
    public SpriteRenderer sr_Under;
    public SpriteRenderer[] arrSR_Bottom;
    public SpriteRenderer[] arrSR_Wall;
    public SpriteRenderer[] arrSR_WallTop;
    public SpriteRenderer[] arrSR_Pillar;

    [Header("Sprite")]
    public Sprite[] arrSprite_Under;
    public Sprite[] arrSprite_Bottom;
    public Sprite[] arrSprite_Wall;
    public Sprite[] arrSprite_WallTop;
    public Sprite[] arrSprite_Pillar;

    [Space]
    public GameObject obj_Tower3_Effect;



    /// <summary>
    /// Counts SetNextFloor calls since the last Initialize; ring indexes are derived from it modulo
    /// arrFloor.Length - 1.
    /// </summary>
    private int floorRepeatCount = 0;
    /// <summary>
    /// With the default of 111, floor 110 is the last one climbed, and the boss floor serves it.
    /// </summary>
    public int floorMaxCount = 111;
    /// <summary>
    /// Vertical spacing between stacked floors; slot i sits at floorStartHeight + floorHeight * i,
    /// so slot 2 is at -2.5 + 7.68 = 5.18.
    /// </summary>
    private readonly float floorHeight = 3.84f;
    private readonly float floorStartHeight = -2.5f;


    void Start()
    {
        // Replaces any inspector assignment with every Floor among the children, in hierarchy
        // order, which fixes which one is the boss floor.
        arrFloor = GetComponentsInChildren<Floor>();

        GameManager.instance.event_GameStart += Initialize;
        GameManager.instance.event_InfinityGameStart += Initialize;
    }

    public void Initialize()
    {
        floorRepeatCount = 0;
        SetParts();

        for (int i = 0; i < arrFloor.Length - 1; i++)
        {
            // When a slot would hold floor 110, the boss floor takes that slot's position and the
            // layout stops there.
            if (GameManager.instance.floorCount + i == 110)
            {
                //boss stage floor
                arrFloor[arrFloor.Length - 1].monsterHP = DataManager.instance.ENEMY_BASE_HP[GameManager.instance.towerCount] + (GameManager.instance.floorCount + i) * DataManager.instance.ENEMY_GROW_HP_BY_FLOOR[GameManager.instance.towerCount] * (1 + Mathf.FloorToInt((GameManager.instance.floorCount + i) / 20f) * DataManager.instance.ENEMY_GROW_HP_BY_FLOOR_FACTOR);
                arrFloor[arrFloor.Length - 1].transform.position = new Vector3(0.0f, floorStartHeight + floorHeight * i, 0.0f);
                arrFloor[arrFloor.Length - 1].Initialize(false, GameManager.instance.floorCount + i);
                break;
            }

            // HP = base + floor * growth * (1 + floor(floor / 20) * factor) for the current tower.
            // At floor 45 the bracket is 1 + 2 * factor, so the per-floor growth steps up every 20
            // floors.
            arrFloor[i].monsterHP = DataManager.instance.ENEMY_BASE_HP[GameManager.instance.towerCount] + (GameManager.instance.floorCount + i) * DataManager.instance.ENEMY_GROW_HP_BY_FLOOR[GameManager.instance.towerCount] * (1 + Mathf.FloorToInt((GameManager.instance.floorCount + i) / 20f) * DataManager.instance.ENEMY_GROW_HP_BY_FLOOR_FACTOR);
            arrFloor[i].transform.position = new Vector3(0.0f, floorStartHeight + floorHeight * i, 0.0f);

            // Only the first two slots are initialized here; the rest get only HP and position
            // until SetNextFloor initializes them.
            if (i < 2)
                arrFloor[i].Initialize(i > 1, GameManager.instance.floorCount + i);
        }
        // Shown from floorCount 2 upward.
        obj_UnderFloorImage.SetActive(GameManager.instance.floorCount >= 2);
        switch (GameManager.instance.towerCount)
        {
            // Only tower index 2 turns on its extra effect here.
            case 2:
                obj_Tower3_Effect.SetActive(true);
                break;
        }
    }

    //change parts sprite for new tower
    public void SetParts()
    {
        sr_Under.sprite = arrSprite_Under[GameManager.instance.towerCount];
        for (int i = 0; i < arrSR_Bottom.Length; i++)
        {
            // Each tower owns three consecutive sprites, and the band changes every 40 floors.
            // Integer division gives 0 for floors 1-40, 1 for 41-80 and 2 for 81-120, so tower 1
            // at floor 50 uses index 3 + 1 = 4. Floor 0 also gives 0, because C# division
            // truncates toward zero.
            arrSR_Bottom[i].sprite = arrSprite_Bottom[GameManager.instance.towerCount * 3 + (GameManager.instance.floorCount - 1) / 40];
        }

        for (int i = 0; i < arrSR_Pillar.Length; i++)
        {
            arrSR_Pillar[i].sprite = arrSprite_Pillar[GameManager.instance.towerCount * 3 + (GameManager.instance.floorCount - 1) / 40];
        }

        for (int i = 0; i < arrSR_Wall.Length; i++)
        {
            arrSR_Wall[i].sprite = arrSprite_Wall[GameManager.instance.towerCount * 3 + (GameManager.instance.floorCount - 1) / 40];
        }
        for (int i = 0; i < arrSR_WallTop.Length; i++)
        {
            arrSR_WallTop[i].sprite = arrSprite_WallTop[GameManager.instance.towerCount * 3 + (GameManager.instance.floorCount - 1) / 40];
        }
    }

    public Floor SetNextFloor()
    {
        // At or past the last floor there is nothing left to climb and null is returned; on the
        // floor just below it, the boss floor is returned.
        if (GameManager.instance.floorCount >= floorMaxCount)
            return null;

        if (GameManager.instance.floorCount >= floorMaxCount - 1)
            return arrFloor[arrFloor.Length - 1];

        // The += updates the field itself. With six floors the ring has five slots, so the first
        // call gives next 1, the slot after it 2, and the deletion index Mathf.Repeat(-1, 5) = 4.
        int nextIndex = (int)Mathf.Repeat(floorRepeatCount += 1, arrFloor.Length - 1);
        int newNextIndex = (int)Mathf.Repeat(floorRepeatCount + 1, arrFloor.Length - 1);
        int delIndex = (int)Mathf.Repeat(floorRepeatCount - 2, arrFloor.Length - 1);

        // The floor after next is prepared with floor number floorCount + 1.
        arrFloor[newNextIndex].Initialize(true, GameManager.instance.floorCount + 1);
        arrFloor[delIndex].DeleteMonster();

        // From the third call on, the slot three behind next gets HP for floorCount + 2 and is
        // moved one floorHeight above the slot after next, after a 3-second delay. For example, on
        // call 3, next is 3, the recycled slot is 0 and the slot after next is 4.
        if (floorRepeatCount >= 3)
        {
            if (GameManager.instance.floorCount < floorMaxCount - 3)
            {
                int recycledIndex = (int)Mathf.Repeat(nextIndex - 3, arrFloor.Length - 1);
                int nextNextIndex = (int)Mathf.Repeat(nextIndex + 1, arrFloor.Length - 1);

                arrFloor[recycledIndex].monsterHP = DataManager.instance.ENEMY_BASE_HP[GameManager.instance.towerCount] + (GameManager.instance.floorCount + 2) * DataManager.instance.ENEMY_GROW_HP_BY_FLOOR[GameManager.instance.towerCount] * (1 + Mathf.FloorToInt((GameManager.instance.floorCount + 2) / 20f) * DataManager.instance.ENEMY_GROW_HP_BY_FLOOR_FACTOR);

                StartCoroutine(SetObjectPosition(arrFloor[recycledIndex], arrFloor[nextNextIndex].transform.position + Vector3.up * floorHeight, 3.0f, true));
            }
            else if (GameManager.instance.floorCount == floorMaxCount - 3)
            {
                // At exactly floorMaxCount - 3 (108 by default), the boss floor is readied for
                // floor 110 instead and placed above the slot after next at once; the delayed move
                // then sets the same position again.
                int nextNextIndex = (int)Mathf.Repeat(nextIndex + 1, arrFloor.Length - 1);

                arrFloor[arrFloor.Length - 1].monsterHP = DataManager.instance.ENEMY_BASE_HP[GameManager.instance.towerCount] + (GameManager.instance.floorCount + 2) * DataManager.instance.ENEMY_GROW_HP_BY_FLOOR[GameManager.instance.towerCount] * (1 + Mathf.FloorToInt((GameManager.instance.floorCount + 2) / 20f) * DataManager.instance.ENEMY_GROW_HP_BY_FLOOR_FACTOR);
                arrFloor[arrFloor.Length - 1].Initialize(false, GameManager.instance.floorCount + 2);

                arrFloor[arrFloor.Length - 1].transform.position = arrFloor[nextNextIndex].transform.position + Vector3.up * floorHeight;
                StartCoroutine(SetObjectPosition(arrFloor[arrFloor.Length - 1], arrFloor[nextNextIndex].transform.position + Vector3.up * floorHeight, 3.0f, false));
            }
        }

        return arrFloor[nextIndex];
    }

    IEnumerator SetObjectPosition(Floor floor, Vector3 pos, float delay, bool isPossibleChest)
    {
        // The delay is counted in scaled time, so it stalls while Time.timeScale is 0.
        yield return new WaitForSeconds(delay);

        floor.transform.position = pos;
    }
}
