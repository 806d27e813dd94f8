/*
 * Builds and runs one tower floor. Initialize reads the floor number to choose the minion count
 * and the middle and save flags. It fills a row of pooled minions (arrMonster) and a list of named
 * enemies, chests or a boss (listNamed), and skins the floor's sprites by tower index.
 * SetMonsterAttack sends every living enemy to attack, and on middle and save floors it adds
 * off-screen named waves. SetBackgroundCoroutine moves the wall and pillar with the player and
 * sometimes sweeps the barrier while this is GameManager's current floor. Targeting, clear checks,
 * push, pause and stop all scan both collections by currentHP, and Initialize relies on the tables
 * and target positions that Start fills.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Floor : MonoBehaviour
{
    public bool isTop;
    public BoxCollider2D col_Wall, col_RightWall;
    public Transform ts_Wall, ts_Pillar, ts_Barrier;
    public SpriteRenderer sr_Barrier;
    public Sprite[] arrSprite_Barrier;

    /// <summary>
    /// Initialize reassigns this to 54, 36 or 18 according to the floor number.
    /// </summary>
    public int monsterCount = 40;
    /// <summary>
    /// Base for all enemy hp: minions get it directly (doubled for Monster2), named enemies and
    /// chests multiply it by a DataManager factor, and top-floor entries get it as is.
    /// </summary>
    public float monsterHP = 1f;
    /// <summary>
    /// PauseMonster sets this to 0 and ResumeMonster sets it to 1; while it is 0, MoveBarrier will
    /// not start and a running sweep holds still.
    /// </summary>
    public float timeFactor = 1f;
    /// <summary>
    /// Every targeting, clear, pause, push and stop loop scans both arrMonster and listNamed, so
    /// chests and bosses in listNamed count as enemies.
    /// </summary>
    public CharacterController[] arrMonster;
    public List<CharacterController> listNamed;
    /// <summary>
    /// monsterInterval is the x spacing between neighbouring minions; barrierMoveTime is the length
    /// of one barrier sweep in unpaused seconds.
    /// </summary>
    public float monsterInterval, barrierMoveTime;

    /// <summary>
    /// Each table lists the indices into arrPref_Named that one tower may use; Start adds them to
    /// listNamedNum in tower order, so towerCount picks the table.
    /// </summary>
    private readonly int[] arrNamedNum_T1 = { 0, 1, 2}; //골렘, 신관, 어쌔신
    private readonly int[] arrNamedNum_T2 = { 0, 1, 2, 3}; //골렘, 신관, 어쌔신, 궁수
    private readonly int[] arrNamedNum_T3 = { 0, 1, 2, 4}; //골렘, 신관, 어쌔신, 폭탄궁수

    public int[] arrNum;

    /// <summary>
    /// End points for the wall and pillar movement; the Lerp in SetBackgroundCoroutine goes from
    /// max to min as the player moves right.
    /// </summary>
    private Vector3 minWallTargetPos, maxWallTargetPos, minPillarTargetPos, maxPillarTargetPos;
    /// <summary>
    /// Living counts are derived from kill counters that RemoveMonsterCount increments and
    /// Initialize resets to zero.
    /// </summary>
    public int currentMonsterCount { get { return arrMonster.Length - currentMonsterKillCount; } }
    public int currentNamedCount { get { return listNamed.Count - currentNamedKillCount; } }
    private int currentMonsterKillCount, currentNamedKillCount;
    public bool isChestFloor;
    [HideInInspector]
    public Chest chest;

    /// <summary>
    /// Handle to the running barrier sweep, so MoveBarrier can stop it before starting another.
    /// </summary>
    IEnumerator iEnumeratorBarrierMove;
    private Dictionary<string, GameObject> dic_Monster;

    [Header("Named Prefabs")]
    public GameObject[] arrPref_Named;

    [Header("Boss")]
    public GameObject[] arrPref_Boss;
    public Transform ts_BossParent;

    [Header("Parts")]
    public SpriteRenderer[] arrSR_Bottom;
    public SpriteRenderer[] arrSR_Wall;
    public SpriteRenderer[] arrSR_WallTop;
    public SpriteRenderer[] arrSR_Pillar;
    public SpriteRenderer[] arrSR_Sky1;
    public SpriteRenderer[] arrSR_Sky2;
    public SpriteRenderer[] arrSR_Sky3;
    public SpriteRenderer[] arrSR_Cloud;
    /// <summary>
    /// Indexed by tower; when a boss spawns, Initialize keeps only the current tower's entry active
    /// and skips null slots.
    /// </summary>
    public GameObject[] arrObj_Ext;

    [Header("Sprite")]
    public Sprite[] arrSprite_Bottom;
    public Sprite[] arrSprite_Wall;
    public Sprite[] arrSprite_WallTop;
    public Sprite[] arrSprite_Pillar;
    public Sprite[] arrSprite_Sky1;
    public Sprite[] arrSprite_Sky2;
    public Sprite[] arrSprite_Sky3;
    public Sprite[] arrSprite_Cloud;

    private List<int[]> listNamedNum;
    private int floorNum;

    void Start()
    {
        listNamedNum = new List<int[]>();
        listNamedNum.Add(arrNamedNum_T1);
        listNamedNum.Add(arrNamedNum_T2);
        listNamedNum.Add(arrNamedNum_T3);
        listDeadNamed = new List<CharacterController>();


        // The wall and pillar keep their current y and z; only x is overwritten with the limits
        // below.
        minWallTargetPos = ts_Wall.localPosition;
        maxWallTargetPos = ts_Wall.localPosition;
        minPillarTargetPos = ts_Pillar.localPosition;
        maxPillarTargetPos = ts_Pillar.localPosition;

        minWallTargetPos.x = -0.44f;
        minPillarTargetPos.x = -0.95f;
        maxWallTargetPos.x = 0.52f;
        maxPillarTargetPos.x = 0.95f;

        dic_Monster = new Dictionary<string, GameObject>();
    }

    /// <summary>
    /// Rebuilds the floor for a zero-based floorNum; isPossibleChest only allows the random chest
    /// roll and does not force a chest.
    /// </summary>
    public void Initialize(bool isPossibleChest, int floorNum)
    {
        this.floorNum = floorNum;
        // floorNum must be stored before this call, because SetParts reads it to choose sprites.
        SetParts();
        // floorNum 19 gives 20 % 20 == 0, so it is a save floor and also a middle floor; the save
        // branch is tested first and gives 54. floorNum 9 gives 36, and floorNum 4 gives 18.
        isSaveFloor = (floorNum + 1) % 20 == 0;
        isMiddleFloor = (floorNum + 1) % 10 == 0;
        if (isSaveFloor)
        {
            monsterCount = 54;
        }
        else if (isMiddleFloor)
        {
            monsterCount = 36;
            // Middle floors multiply the stored monsterHP by 1.5 before minions and extras read
            // it.
            monsterHP *= (isMiddleFloor || isSaveFloor) ? 1.5f : 1f;
        }
        else
        {
            monsterCount = 18;
            monsterHP *= (isMiddleFloor || isSaveFloor) ? 1.5f : 1f;
        }

        // A top floor has no new minion row; when the boss is enabled, the current tower's boss
        // prefab goes under ts_BossParent and is added to listNamed.
        if (isTop)
        {
            if (GameManager.instance.isBossEnable)
            {
                GameObject clone = Instantiate(arrPref_Boss[GameManager.instance.towerCount], Vector3.up * 3000f, Quaternion.identity, ts_BossParent);
                clone.transform.localPosition = Vector3.zero;
                listNamed.Add(clone.GetComponent<CharacterController>());
                for (int i = 0; i < arrObj_Ext.Length; i++)
                {
                    if (arrObj_Ext[i] != null)
                    {
                        arrObj_Ext[i].SetActive(i == GameManager.instance.towerCount);
                    }
                }
            }
        }
        else
        {
            currentMonsterKillCount = 0;
            currentNamedKillCount = 0;

            // On first use the collections are created; on later calls every pooled minion is
            // returned and every named entry is removed before a row of the new size is allocated.
            if (arrMonster == null)
            {
                arrMonster = new CharacterController[monsterCount];
                listNamed = new List<CharacterController>();
            }
            else
            {
                for (int i = 0; i < arrMonster.Length; i++)
                {
                    // The pool key is the object name up to '[', so a name like "Monster2[5]"
                    // returns to the "Monster2" pool.
                    PoolManager.instance.DeactivateObject(arrMonster[i].gameObject.name.Split('[')[0], arrMonster[i].gameObject.name);
                }
                arrMonster = new CharacterController[monsterCount];

                for (int i = listNamed.Count - 1; i >= 0; i--)
                {
                    // Chests come from the pool and go back to it; named enemies and bosses are
                    // instantiated, so they are destroyed.
                    if (listNamed[i].GetType() == typeof(Chest))
                        PoolManager.instance.DeactivateObject("Chest", listNamed[i].gameObject.name);
                    else
                        Destroy(listNamed[i].gameObject);
                }
                listNamed.Clear();
            }

            for (int i = 0; i < monsterCount; i++)
            {
                Transform ts_Monster = null;
                // About 10% of minions come from the Monster2 pool and get double hp.
                bool isMonster2 = Random.value < 0.1f;
                if (isMonster2)
                {
                    ts_Monster = PoolManager.instance.ActivateObject("Monster2", transform);
                }
                else
                {
                    ts_Monster = PoolManager.instance.ActivateObject("Monster", transform);
                }
                ts_Monster.localPosition = new Vector3(3.5f + monsterInterval * i, 0f, 0f);
                CharacterController ctrl_Monster = ts_Monster.GetComponent<CharacterController>();
                ctrl_Monster.hp = monsterHP * (isMonster2 ? 2f : 1f);
                arrMonster[i] = ctrl_Monster;
            }
        }
        
        // Resets the barrier to x 4 with its collider off, clears the kill counters, turns off
        // both wall colliders and snaps the wall and pillar to their max positions.
        ts_Barrier.localPosition = new Vector3(4f, 0f, 0f);
        ts_Barrier.GetComponent<Collider2D>().enabled = false;
        currentMonsterKillCount = 0;
        currentNamedKillCount = 0;
        col_Wall.enabled = false;
        col_RightWall.enabled = false;
        ts_Wall.localPosition = maxWallTargetPos;
        ts_Pillar.localPosition = maxPillarTargetPos;
        // The chest chance is 30% plus the player's boxBonus; for example, a boxBonus of 0.1 gives
        // 40%.
        if (isPossibleChest)
            isChestFloor = Random.value < 0.3f + GameManager.instance.playerController.boxBonus;
        else
            isChestFloor = false;
        // A chest left from the previous setup goes back to the pool before new extras are added.
        if (chest != null)
        {
            PoolManager.instance.DeactivateObject("Chest", chest.gameObject.name);
            chest = null;
        }
        // A top floor without a boss gets a chest instead. Every entry then gets the plain
        // monsterHP, which replaces the chest factor that AddChest applied.
        if (isTop)
        {
            if (!GameManager.instance.isBossEnable)
            {
                AddChest();
            }

            for (int i = 0; i < listNamed.Count; i++)
            {
                listNamed[i].hp = monsterHP;
                listNamed[i].Initialize();
            }
        }
        else
        {
            for (int i = 0; i < monsterCount; i++)
            {
                // Final minion positions start at x 1.5; for example, with monsterInterval 0.3,
                // minion 2 sits at 1.5 + 0.6 = 2.1.
                arrMonster[i].transform.localPosition = new Vector3(1.5f + monsterInterval * i, 0f, 0f);
                arrMonster[i].Initialize();
            }

            for (int i = listNamed.Count - 1; i >= 0; i--)
            {
                if (listNamed[i].GetType() == typeof(Chest))
                    PoolManager.instance.DeactivateObject("Chest", listNamed[i].gameObject.name);
                else
                    Destroy(listNamed[i].gameObject);
            }
            listNamed.Clear();
        }

        if (!isTop)
        {
            // An ordinary floor gets either a chest (when isChestFloor) or one named enemy; middle
            // and save floors get a named enemy and a chest.
            if (!isMiddleFloor && !isSaveFloor && isChestFloor)
            {
                AddChest();
            }
            else
            {
                chest = null;
                AddNamed();
                if (isMiddleFloor || isSaveFloor)
                {
                    AddChest();
                }
            }
        }
        
        // Cleared so the next SetMonsterAttack schedules the off-screen named wave once.
        isAddedNamed = false;
    }

    /// <summary>
    /// Returns every minion to its pool, sets arrMonster to null so the next Initialize allocates a
    /// new row, and removes all named entries. Methods that scan arrMonster must not run until
    /// Initialize has run again.
    /// </summary>
    public void DeleteMonster()
    {
        for (int i = 0; i < arrMonster.Length; i++)
        {
            PoolManager.instance.DeactivateObject(arrMonster[i].gameObject.name.Split('[')[0], arrMonster[i].gameObject.name);
        }
        arrMonster = null;

        for (int i = listNamed.Count - 1; i >= 0; i--)
        {
            if (listNamed[i].GetType() == typeof(Chest))
                PoolManager.instance.DeactivateObject("Chest", listNamed[i].gameObject.name);
            else
                Destroy(listNamed[i].gameObject);
        }
        listNamed.Clear();
        chest = null;
    }

    private List<CharacterController> listDeadNamed;
    public bool isMiddleFloor, isSaveFloor;
    private bool isAddedNamed;
    /// <summary>
    /// A top floor uses one sprite per tower, plus two cloud sprites per tower (towerCount 1 uses
    /// clouds 2 and 3). Other floors use three consecutive sprite sets per tower that change every
    /// 40 floors: towerCount 1 at floorNum 85 uses index 3 + 85 / 40 = 5.
    /// </summary>
    public void SetParts()
    {
        if (isTop)
        {
            for (int i = 0; i < arrSR_Bottom.Length; i++)
            {
                arrSR_Bottom[i].sprite = arrSprite_Bottom[GameManager.instance.towerCount];
            }

            for (int i = 0; i < arrSR_Wall.Length; i++)
            {
                arrSR_Wall[i].sprite = arrSprite_Wall[GameManager.instance.towerCount];
            }

            for (int i = 0; i < arrSR_Sky1.Length; i++)
            {
                arrSR_Sky1[i].sprite = arrSprite_Sky1[GameManager.instance.towerCount];
            }
            
            for (int i = 0; i < arrSR_Sky2.Length; i++)
            {
                arrSR_Sky2[i].sprite = arrSprite_Sky2[GameManager.instance.towerCount];
            }

            for (int i = 0; i < arrSR_Sky3.Length; i++)
            {
                arrSR_Sky3[i].sprite = arrSprite_Sky3[GameManager.instance.towerCount];
            }

            arrSR_Cloud[0].sprite = arrSprite_Cloud[GameManager.instance.towerCount * 2];
            arrSR_Cloud[1].sprite = arrSprite_Cloud[GameManager.instance.towerCount * 2 + 1];

        }
        else
        {
            for (int i = 0; i < arrSR_Bottom.Length; i++)
            {
                arrSR_Bottom[i].sprite = arrSprite_Bottom[GameManager.instance.towerCount * 3 + floorNum / 40];
            }

            for (int i = 0; i < arrSR_Wall.Length; i++)
            {
                arrSR_Wall[i].sprite = arrSprite_Wall[GameManager.instance.towerCount * 3 + floorNum / 40];
            }

            for (int i = 0; i < arrSR_Pillar.Length; i++)
            {
                arrSR_Pillar[i].sprite = arrSprite_Pillar[GameManager.instance.towerCount * 3 + floorNum / 40];
            }

            for (int i = 0; i < arrSR_WallTop.Length; i++)
            {
                arrSR_WallTop[i].sprite = arrSprite_WallTop[GameManager.instance.towerCount * 3 + floorNum / 40];
            }

            sr_Barrier.sprite = arrSprite_Barrier[GameManager.instance.towerCount];
        }
    }

    IEnumerator iEnumeratorSetMonsterAttack;
    /// <summary>
    /// Returns at once when every enemy is dead. Otherwise it enables both wall colliders and
    /// restarts the attack coroutine, which cancels any delayed start still pending. On the first
    /// call after Initialize, middle and save floors get a named enemy released after 3 s, and save
    /// floors a second one after 6 s. Finally pets 3 and 4 are allowed to attack.
    /// </summary>
    public void SetMonsterAttack(float delayTime = 0f)
    {
        if(IsClear())
        {
            return;
        }

        isEnemyAttacking = true;
        col_RightWall.enabled = true;
        col_Wall.enabled = true;
        if (iEnumeratorSetMonsterAttack != null)
        {
            StopCoroutine(iEnumeratorSetMonsterAttack);
        }
        iEnumeratorSetMonsterAttack = SetMonsterAttackCoroutine(delayTime);
        StartCoroutine(iEnumeratorSetMonsterAttack);

        if (!isAddedNamed)
        {
            if (isMiddleFloor || isSaveFloor)
            {
                StartCoroutine(AddNamedOutScreen(3f));
            }

            if (isSaveFloor)
            {
                StartCoroutine(AddNamedOutScreen(6f));
            }
            
            isAddedNamed = true;
        }

        GameManager.instance.playerController.arrPet[3].isAttackEnable = true;
        GameManager.instance.playerController.arrPet[4].isAttackEnable = true;
    }

    /// <summary>
    /// Spawns a random named type allowed in the current tower at x 2.5. Its hp is monsterHP times
    /// that type's DataManager factor, which stays 0 for an index with no case. This also resets
    /// listNamedPassive. On middle and save floors Initialize calls this before SetMonsterAttack
    /// can start AddNamedOutScreen, which reads that list.
    /// </summary>
    public void AddNamed()
    {
        int idx = Random.Range(0, listNamedNum[GameManager.instance.towerCount].Length);
        Transform ts_Named = Instantiate(arrPref_Named[listNamedNum[GameManager.instance.towerCount][idx]], Vector3.zero, Quaternion.identity, transform).transform;
        ts_Named.localPosition = new Vector3(2.5f, 0f, 1f);
        CharacterController named = ts_Named.GetComponent<CharacterController>();
        listNamed.Add(named);

        float hpFactor = 0f;
        switch (listNamedNum[GameManager.instance.towerCount][idx])
        {
            case 0:
                hpFactor = DataManager.instance.NAMED_HP_FACTOR_GOLAM;
                break;
            case 1:
                hpFactor = DataManager.instance.NAMED_HP_FACTOR_PRIEST;
                break;
            case 2:
                hpFactor = DataManager.instance.NAMED_HP_FACTOR_ASSASSIN;
                break;
            case 3:
                hpFactor = DataManager.instance.NAMED_HP_FACTOR_ARCHER;
                break;
            case 4:
                hpFactor = DataManager.instance.NAMED_HP_FACTOR_BOMBER;
                break;
        }

        listNamed[listNamed.Count - 1].hp = monsterHP * hpFactor;
        // BroadcastMessage calls Initialize on the named object and its children;
        // DontRequireReceiver keeps it quiet when nothing handles it.
        listNamed[listNamed.Count - 1].BroadcastMessage("Initialize", SendMessageOptions.DontRequireReceiver);
        listNamedPassive = new List<NAMED_PASSIVE_SKILL>();
        if (ts_Named.gameObject.name.Contains("Priest"))
        {
            // Random.Range with int bounds excludes the maximum, so the passive is 1, 2 or 3.
            int passive = Random.Range(1, 4);
            ((Named)named).passive.Add((NAMED_PASSIVE_SKILL)passive);
            listNamedPassive.Add((NAMED_PASSIVE_SKILL)passive);
        }
    }

    List<NAMED_PASSIVE_SKILL> listNamedPassive;
    /// <summary>
    /// Spawns a random named enemy at once just off the right at x 4, with z 2 for the 3 s wave and
    /// z 3 otherwise. It keeps the enemy paused for delayTime and then orders it to attack. The hp
    /// factor comes from the prefab's own Monster.hpFactor, so every named prefab's controller must
    /// be a Monster.
    /// </summary>
    IEnumerator AddNamedOutScreen(float delayTime)
    {
        Transform ts_Named = Instantiate(arrPref_Named[listNamedNum[GameManager.instance.towerCount][Random.Range(0, listNamedNum[GameManager.instance.towerCount].Length)]], Vector3.zero, Quaternion.identity, transform).transform;
        ts_Named.localPosition = new Vector3(4f, 0f, (delayTime == 3f) ? 2f : 3f);
        CharacterController named = ts_Named.GetComponent<CharacterController>();
        listNamed.Add(named);

        float hpFactor = ((Monster)listNamed[listNamed.Count - 1]).hpFactor;
        listNamed[listNamed.Count - 1].hp = monsterHP * hpFactor;
        listNamed[listNamed.Count - 1].BroadcastMessage("Initialize", SendMessageOptions.DontRequireReceiver);

        if (ts_Named.gameObject.name.Contains("Priest"))
        {
            int passive = Random.Range(1, 4);
            // A Priest rerolls its passive until it differs from every passive already recorded
            // for this floor.
            while (listNamedPassive.Contains((NAMED_PASSIVE_SKILL)passive))
            {
                passive = Random.Range(1, 4);
            }
            ((Named)named).passive.Add((NAMED_PASSIVE_SKILL)passive);
            listNamedPassive.Add((NAMED_PASSIVE_SKILL)passive);
        }

        named.isPause = true;
        yield return new WaitForSeconds(delayTime);
        named.isPause = false;
        named.SetAttack();
    }

    /// <summary>
    /// Takes a chest from the pool and places it at x 2, z 5, with hp of monsterHP times the chest
    /// factor. It goes into listNamed so targeting and clear checks treat it as an enemy, and into
    /// chest so a later Initialize can return it to the pool.
    /// </summary>
    public void AddChest()
    {
        Transform ts_Chest = PoolManager.instance.ActivateObject("Chest", transform);
        ts_Chest.localPosition = new Vector3(2f, -0.02f, 5f);
        listNamed.Add(ts_Chest.GetComponent<CharacterController>());
        listNamed[listNamed.Count - 1].hp = monsterHP * DataManager.instance.NAMED_HP_FACTOR_CHEST;
        listNamed[listNamed.Count - 1].Initialize();
        chest = ts_Chest.GetComponent<Chest>();
        chest.Initialize();
    }

    /// <summary>
    /// After an optional delay, orders every living minion and then every living named entry to
    /// attack; dead ones are skipped.
    /// </summary>
    IEnumerator SetMonsterAttackCoroutine(float delayTime = 0f)
    {
        if (delayTime > 0f)
        {
            yield return new WaitForSeconds(delayTime);
        }
        for (int i = 0; i < arrMonster.Length; i++)
        {
            if (arrMonster[i].currentHP > 0f)
            {
                arrMonster[i].SetAttack();
            }
        }
        for (int i = 0; i < listNamed.Count; i++)
        {
            if (listNamed[i].currentHP > 0f)
            {
                listNamed[i].SetAttack();
            }
        }
        yield return null;
    }

    private bool isEnemyAttacking;
    /// <summary>
    /// Halts enemies. Living minions are lined up from 0.5 right of the player, and pos.x adds 0.5
    /// × stoppedCount each time, giving offsets 0.5, 1.0, 2.0, 3.5 and so on. A named entry keeps
    /// its position unless it is left of that first line, in which case it stops on the line.
    /// </summary>
    public void StopMonsterAttack()
    {
        isEnemyAttacking = false;
        int stoppedCount = 0;
        Vector3 pos = GameManager.instance.playerController.transform.position + Vector3.right * 0.5f;
        for (int i = 0; i < arrMonster.Length; i++)
        {
            if (arrMonster[i].currentHP > 0f)
            {
                pos.x += 0.5f * stoppedCount;
                arrMonster[i].Stop(pos);
                stoppedCount++;
            }
        }
        for (int i = 0; i < listNamed.Count; i++)
        {
            if (listNamed[i].currentHP > 0f)
            {
                Vector3 pos2 = listNamed[i].transform.position;
                if(pos2.x < GameManager.instance.playerController.transform.position.x + 0.5f)
                {
                    pos2.x = GameManager.instance.playerController.transform.position.x + 0.5f;
                }
                listNamed[i].Stop(pos2);
            }
        }
    }

    /// <summary>
    /// Returns the living, active enemy with the smallest world x, or null if none qualify.
    /// minDistance holds that x position. Named entries are checked first, so a minion must be
    /// strictly further left to replace one.
    /// </summary>
    public CharacterController GetTarget()
    {
        CharacterController target = null;
        float minDistance = float.MaxValue;
        for (int i = 0; i < listNamed.Count; i++)
        {
            if (listNamed[i].gameObject.activeSelf && listNamed[i].currentHP > 0f)
            {
                if (listNamed[i].transform.position.x < minDistance)
                {
                    minDistance = listNamed[i].transform.position.x;
                    target = listNamed[i];
                }
            }
        }
        for (int i = 0; i < arrMonster.Length; i++)
        {
            if (arrMonster[i].gameObject.activeSelf && arrMonster[i].currentHP > 0f)
            {
                if (arrMonster[i].transform.position.x < minDistance)
                {
                    minDistance = arrMonster[i].transform.position.x;
                    target = arrMonster[i];
                }
            }
        }

        return target;
    }

    /// <summary>
    /// Picks the leftmost living, active enemy by the same rule and order as GetTarget.
    /// </summary>
    public CharacterController GetSecondTarget()
    {
        CharacterController target = null;
        float minDistance = float.MaxValue;
        for (int i = 0; i < listNamed.Count; i++)
        {
            if (listNamed[i].gameObject.activeSelf && listNamed[i].currentHP > 0f)
            {
                if (listNamed[i].transform.position.x < minDistance)
                {
                    minDistance = listNamed[i].transform.position.x;
                    target = listNamed[i];
                }
            }
        }
        for (int i = 0; i < arrMonster.Length; i++)
        {
            if (arrMonster[i].gameObject.activeSelf && arrMonster[i].currentHP > 0f)
            {
                if (arrMonster[i].transform.position.x < minDistance)
                {
                    minDistance = arrMonster[i].transform.position.x;
                    target = arrMonster[i];
                }
            }
        }


        return target;
    }

    /// <summary>
    /// True only when no minion and no named entry, chests and bosses included, has hp above zero.
    /// It reads arrMonster, so it must not run after DeleteMonster until Initialize.
    /// </summary>
    public bool IsClear()
    {
        for (int i = 0; i < arrMonster.Length; i++)
        {
            if (arrMonster[i].currentHP > 0f)
            {
                return false;
            }
        }
        for (int i = 0; i < listNamed.Count; i++)
        {
            if (listNamed[i].currentHP > 0f)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Checks minions only, so a living named entry or chest does not stop this from returning
    /// true.
    /// </summary>
    public bool IsClearMonsterLine()
    {
        for (int i = 0; i < arrMonster.Length; i++)
        {
            if (arrMonster[i].currentHP > 0f)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Checks named entries and chests only; true when the list is empty.
    /// </summary>
    public bool IsClearNamedLine()
    {
        for (int i = 0; i < listNamed.Count; i++)
        {
            if (listNamed[i].currentHP > 0f)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Leftmost living, active minion; named entries and chests are ignored. Returns null when none
    /// qualify.
    /// </summary>
    public CharacterController GetTargetMonster()
    {
        CharacterController target = null;
        float minDistance = float.MaxValue;
        for (int i = 0; i < arrMonster.Length; i++)
        {
            if (arrMonster[i].gameObject.activeSelf && arrMonster[i].currentHP > 0f)
            {
                if (arrMonster[i].transform.position.x < minDistance)
                {
                    minDistance = arrMonster[i].transform.position.x;
                    target = arrMonster[i];
                }
            }
        }

        return target;
    }

    public void SetBackground()
    {
        // Unity cannot start a coroutine on an inactive object, so the call is skipped then.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(SetBackgroundCoroutine());
        }
    }

    /// <summary>
    /// Runs while this floor is the current floor. Player x from −4 to 4 maps onto 0 to 1, and
    /// Vector3.Lerp clamps outside that range, so player x 0 puts the wall and pillar halfway
    /// between max and min. Every 8 to 15 random seconds, while enemies remain, it calls
    /// MoveBarrier, which may decline.
    /// </summary>
    IEnumerator SetBackgroundCoroutine()
    {
        ts_Wall.localPosition = maxWallTargetPos;
        ts_Pillar.localPosition = maxPillarTargetPos;

        yield return new WaitForSeconds(0.1f);
        float barrierWaitTime = Random.Range(8f, 15f);
        float t = 0f;
        while (GameManager.instance.currentFloor == this)
        {
            ts_Wall.localPosition = Vector3.Lerp(maxWallTargetPos, minWallTargetPos, (GameManager.instance.playerController.transform.position.x + 4f) / 8f);
            ts_Pillar.localPosition = Vector3.Lerp(maxPillarTargetPos, minPillarTargetPos, (GameManager.instance.playerController.transform.position.x + 4f) / 8f);

            t += Time.deltaTime;
            if (t >= barrierWaitTime && !IsClear())
            {
                t = 0f;
                barrierWaitTime = Random.Range(8f, 15f);
                MoveBarrier();
            }

            yield return null;
        }
    }

    /// <summary>
    /// The whole minion row is pushed only when the leftmost living minion is within 1.2 of the
    /// player. Each named entry is pushed on its own by the same distance test.
    /// </summary>
    public void PushMonster()
    {
        if (!IsClearMonsterLine())
        {
            bool isNear = GetTargetMonster().transform.position.x - GameManager.instance.playerController.transform.position.x < 1.2f;
            if (isNear)
            {
                for (int i = 0; i < arrMonster.Length; i++)
                {
                    if (arrMonster[i].currentHP > 0f)
                    {
                        arrMonster[i].Push();
                    }
                }
            }
        }

        for (int i = 0; i < listNamed.Count; i++)
        {
            if (listNamed[i].currentHP > 0f)
            {
                if (listNamed[i].transform.position.x - GameManager.instance.playerController.transform.position.x < 1.2f)
                {
                    listNamed[i].Push();
                }
            }
        }
    }

    /// <summary>
    /// Plays the kill animation on the next UI slot and advances the matching counter. The old
    /// counter value goes to the coroutine before the increment, so the same slot is later reversed
    /// and hidden. For example, the third minion kill uses arrObj_InGameMinion[2].
    /// </summary>
    public void RemoveMonsterCount(bool isNamed = false)
    {
        if (isNamed)
        {
            StartCoroutine(RemoveMonsterCountCoroutine(isNamed, currentNamedKillCount));
            UIManager.instance.arrObj_InGameNamed[currentNamedKillCount++].SetTrigger("Kill");
        }
        else
        {
            StartCoroutine(RemoveMonsterCountCoroutine(isNamed, currentMonsterKillCount));
            UIManager.instance.arrObj_InGameMinion[currentMonsterKillCount++].SetTrigger("Kill");
        }
    }

    /// <summary>
    /// Waits 0.3 s, plays Reverse, then hides the slot 0.25 s later.
    /// </summary>
    IEnumerator RemoveMonsterCountCoroutine(bool isNamed, int num)
    {
        yield return new WaitForSeconds(0.3f);
        if (isNamed)
        {
            UIManager.instance.arrObj_InGameNamed[num].SetTrigger("Reverse");
            yield return new WaitForSeconds(0.25f);
            UIManager.instance.arrObj_InGameNamed[num].gameObject.SetActive(false);
        }
        else
        {
            UIManager.instance.arrObj_InGameMinion[num].SetTrigger("Reverse");
            yield return new WaitForSeconds(0.25f);
            UIManager.instance.arrObj_InGameMinion[num].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Setting timeFactor to 0 freezes the barrier sweep; isWhite chooses which blind overlay to
    /// show. Only living enemies are paused.
    /// </summary>
    public void PauseMonster(bool isWhite = false)
    {
        timeFactor = 0f;
        if (isWhite)
            GameManager.instance.currentTower.obj_BlindWhite.SetActive(true);
        else
            GameManager.instance.currentTower.obj_Blind.SetActive(true);
        for (int i = 0; i < arrMonster.Length; i++)
        {
            if (arrMonster[i].currentHP > 0f)
            {
                arrMonster[i].Pause();
            }
        }
        for (int i = 0; i < listNamed.Count; i++)
        {
            if (listNamed[i].currentHP > 0f)
            {
                listNamed[i].Pause();
            }
        }
    }

    /// <summary>
    /// Hides both overlays, whichever one PauseMonster showed.
    /// </summary>
    public void ResumeMonster()
    {
        timeFactor = 1f;
        GameManager.instance.currentTower.obj_Blind.SetActive(false);
        GameManager.instance.currentTower.obj_BlindWhite.SetActive(false);
        for (int i = 0; i < arrMonster.Length; i++)
        {
            if (arrMonster[i].currentHP > 0f)
            {
                arrMonster[i].Resume();
            }
        }
        for (int i = 0; i < listNamed.Count; i++)
        {
            if (listNamed[i].currentHP > 0f)
            {
                listNamed[i].Resume();
            }
        }
    }

    /// <summary>
    /// Starts a sweep only while minions remain, enemies are attacking and the floor is not paused.
    /// A running sweep is stopped and the new one starts again from x 4.
    /// </summary>
    public void MoveBarrier()
    {
        if (!IsClearMonsterLine() && timeFactor > 0f && isEnemyAttacking)
        {
            if (iEnumeratorBarrierMove != null)
                StopCoroutine(iEnumeratorBarrierMove);
            iEnumeratorBarrierMove = MoveBarrierCoroutine();
            StartCoroutine(iEnumeratorBarrierMove);
        }
    }

    /// <summary>
    /// Enables the collider and eases the barrier toward x −5. Each frame Lerps by Time.deltaTime,
    /// so it slows as it approaches. t adds scaled time until barrierMoveTime, and paused frames
    /// neither move the barrier nor advance t. The sweep ends early if GameManager's current floor
    /// is cleared, and either way the barrier returns to x 4 with its collider off.
    /// </summary>
    IEnumerator MoveBarrierCoroutine()
    {
        ts_Barrier.GetComponent<Collider2D>().enabled = true;
        Vector3 startPos = ts_Barrier.localPosition;
        startPos.x = 4f;
        Vector3 targetPos = ts_Barrier.localPosition;
        targetPos.x = -5f;
        float t = 0f;
        SoundManager.instance.Play("tower_barrier");
        while (t < barrierMoveTime)
        {
            if (GameManager.instance.currentFloor.IsClear())
            {
                ts_Barrier.localPosition = startPos;
                ts_Barrier.GetComponent<Collider2D>().enabled = false;
                yield break;
            }
            if (timeFactor == 0f)
            {
                yield return null;
            }
            else
            {
                ts_Barrier.localPosition = Vector3.Lerp(ts_Barrier.localPosition, targetPos, Time.deltaTime);
                t += Time.deltaTime * timeFactor;
                yield return null;
            }
            
        }
        ts_Barrier.localPosition = startPos;
        ts_Barrier.GetComponent<Collider2D>().enabled = false;
    }

    /// <summary>
    /// Casts every minion to Monster, so each must be one. Among named entries only objects whose
    /// exact type is Monster change; subclasses and chests are skipped.
    /// </summary>
    public void SetMonsterMoveSpeedFactor(float factor)
    {
        for (int i = 0; i < arrMonster.Length; i++)
        {
            ((Monster)arrMonster[i]).SetMultiflyMoveSpeed(factor);
        }
        for (int i = 0; i < listNamed.Count; i++)
        {
            if(listNamed[i].GetType() != typeof(Chest)
                && listNamed[i].GetType() == typeof(Monster))
            {
                ((Monster)listNamed[i]).SetMultiflyMoveSpeed(factor);
            }
        }
    }
}
