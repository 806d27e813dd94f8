/*
 * Drives a run of the tower game. A normal, continued, debug or infinity run starts by enabling
 * the camera, taking a Floor from currentTower, turning off its wall colliders and raising a start
 * event; after that, phase changes are only events that other components subscribe to. Floor
 * positions are encoded as towerCount * 111 + floorCount, and the highest value reached is
 * persisted under LastFloorCount so Continue can resume from it. Currency counts live in
 * ObscuredPrefs rather than in fields, and their setters refresh UIManager text. NextFloor
 * advances the climb and ends the run when currentTower yields no further floor.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public delegate void EventCallback();
    /// <summary>
    /// Each event starts with an empty handler, so raising it with no subscribers does not throw
    /// NullReferenceException.
    /// </summary>
    public event EventCallback event_GameStart = () => { };
    public event EventCallback event_InfinityGameStart = () => { };
    public event EventCallback event_AttackTurn = () => { };
    public event EventCallback event_DeffenseTurn = () => { };
    public event EventCallback event_EndBattle = () => { };
    public event EventCallback event_EndGage = () => { };

    public PlayerController playerController;
    public AIController aiController;
    public CameraController cameraController;

    public bool isInfinityMode;

    public bool isAttack;

    public Tower currentTower;
    public Floor currentFloor;

    public Floor infinityPlayerFloor;
    public Floor infinityAIFloor;

    public int maxTowerCount = 2;

    public int towerCount;
    public int floorCount;

    /// <summary>
    /// Latch that lets SetEndBattle raise event_EndBattle only once per floor; NextFloor clears it
    /// only after moving onto an actual next floor.
    /// </summary>
    bool isFloorCliming;

    public bool isAuto;
    public DateTime autoTime;

    public UnityEngine.UI.InputField input_Floor;

    /// <summary>
    /// Each read goes straight to ObscuredPrefs, so no cached copy can drift from storage; the
    /// setter also refreshes the on-screen count.
    /// </summary>
    public int skullCount { get { return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("Skull", 0); } set { CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("Skull", value); UIManager.instance.SetSkullText(true); } }
    public int goldSkullCount { get { return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("GoldSkull", 0); } set { CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("GoldSkull", value); UIManager.instance.SetGoldSkullText(true); } }
    public int soulCount { get { return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("Soul", 0); } set { CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("Soul", value); UIManager.instance.SetSoulText(true); } }
    /// <summary>
    /// Counts the '|' separators in the stored string: an empty string splits into one part and
    /// yields 0, and "a|b|" yields 2.
    /// </summary>
    public int chestCount { get { string data = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("Chest", string.Empty); var datas = data.Split('|'); return datas.Length-1; } }

    public float iPhoneXCameraOrthoSize = 6;
    public bool isBossEnable = true;
    

    private void Awake()
    {
        // The first GameManager takes the static slot, while the frame-rate cap below is applied
        // by every instance.
        if (instance == null)
            instance = this;

        Application.targetFrameRate = 60;
    }

    // Start is called before the first frame update
    void Start()
    {
        UIManager.instance.SetSkullText(false);
        UIManager.instance.SetGoldSkullText(false);
        UIManager.instance.SetSoulText(false);
        UIManager.instance.SetChestText(false);


        // The fallback is DateTime.MinValue formatted with the current culture, and DateTime.Parse
        // reads it back with that same culture, so a fresh install gets MinValue.
        autoTime = DateTime.Parse(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("Auto", DateTime.MinValue.ToString()));

        // Applies to tall screens only: 2436x1125 gives a ratio of about 2.17 and gets
        // iPhoneXCameraOrthoSize, while 1920x1080 (1.78) keeps the scene values. Cameras tagged UI
        // are skipped either way.
        if ((float)Screen.height / (float)Screen.width > 2.0f)
        {
            Camera[] cameras = FindObjectsOfType<Camera>();
            for (int i = 0; i < cameras.Length; i++)
            {
                if (cameras[i].gameObject.CompareTag("UI"))
                    continue;

                cameras[i].orthographicSize = iPhoneXCameraOrthoSize;
            }
        }        

        // The game camera stays off until one of the start methods turns it back on.
        cameraController.gameObject.SetActive(false);
    }

    public void GameStart(int count = 0)
    {
        cameraController.gameObject.SetActive(true);
        // count is a global floor index, so 230 gives tower 2 and floor 8.
        towerCount = count / 111;
        floorCount = count % 111;

        // The Floor object used is index 0 whatever floorCount says.
        currentFloor = currentTower.arrFloor[0];
        currentFloor.col_Wall.enabled = false;
        currentFloor.col_RightWall.enabled = false;
        currentFloor.SetBackground();

        UIManager.instance.ShowTopGradation(true);

        event_GameStart();

        SoundManager.instance.PlayBGM(string.Format("bgm_T{0}", (towerCount+1)));
    }

    public void InfinityGameStart()
    {
        isInfinityMode = true;

        cameraController.gameObject.SetActive(true);

        // Infinity mode uses floor objects 0 and 1 of currentTower for the player and the AI, so
        // the tower needs at least two floors.
        infinityPlayerFloor = currentTower.arrFloor[0];
        infinityAIFloor = currentTower.arrFloor[1];

        infinityPlayerFloor.col_Wall.enabled = false;
        infinityPlayerFloor.col_RightWall.enabled = false;

        infinityAIFloor.col_Wall.enabled = false;
        infinityAIFloor.col_RightWall.enabled = false;

        infinityPlayerFloor.SetBackground();
        infinityAIFloor.SetBackground();

        UIManager.instance.ShowTopGradation(true);

        event_InfinityGameStart();
    }

    public void Debug_GameStart()
    {
        cameraController.gameObject.SetActive(true);

        // Input is a one-based floor number and int.Parse throws on non-numeric text. 112 becomes
        // tower 1, floor 0, while 111 becomes tower 0, floor 110, which selects the last Floor
        // object instead of the first.
        floorCount = int.Parse(input_Floor.text) - 1;
        towerCount = floorCount / 111;
        floorCount %= 111;

        if (floorCount == 110)
        {
			currentFloor = currentTower.arrFloor[currentTower.arrFloor.Length - 1];
		}
        else
        {
			currentFloor = currentTower.arrFloor[0];
		}


		currentFloor.col_Wall.enabled = false;
        currentFloor.col_RightWall.enabled = false;
        currentFloor.SetBackground();

        UIManager.instance.ShowTopGradation(true);

        event_GameStart();
    }

    public void Continue()
    {
        cameraController.gameObject.SetActive(true);

        floorCount = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("LastFloorCount", 0);
        // Resumes at the start of a 20-floor block: a saved 157 gives tower 1 and floor (157 -
        // 111) / 20 * 20 = 40. The tower is clamped to maxTowerCount - 1.
        towerCount = Mathf.Clamp(floorCount / 111, 0, maxTowerCount - 1);
        floorCount = (floorCount - towerCount * 111) / 20 * 20;

        currentFloor = currentTower.arrFloor[0];
        currentFloor.col_Wall.enabled = false;
        currentFloor.col_RightWall.enabled = false;
        currentFloor.SetBackground();

        UIManager.instance.ShowTopGradation(true);

        event_GameStart();

        SoundManager.instance.PlayBGM(string.Format("bgm_T{0}", (towerCount + 1)));
    }

    public void SetAttackTurn()
    {
        event_AttackTurn();
    }

    public void SetDeffense()
    {
        event_DeffenseTurn();
        // Raises the defense event first, then has the current floor start its monster attack with
        // a zero argument.
        currentFloor.SetMonsterAttack(0f);
    }

    public void SetEndBattle()
    {
        if (!isFloorCliming)
        {
            // Set before raising the event, so a handler that calls SetEndBattle again does
            // nothing.
            isFloorCliming = true;
            event_EndBattle();
        }
    }

    public void SetEndGage()
    {
        event_EndGage();
    }

    public bool NextFloor()
    {
		// Analytics fire only for floors whose zero-based index is a multiple of 10, and only once
		// per floor, tracked by a persisted flag; tower 0, floor 20 uses the key
		// SendFloorClear1_021.
		if (!CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool(string.Format("SendFloorClear{0}_{1:D3}", towerCount+1, floorCount+1), false))
		{
			if(floorCount % 10 == 0)
			{
				GoogleAnalyticsV3.instance.LogEvent("Game", "_Stage", string.Format("_Clear{0}_{1:D3}", towerCount+1, floorCount+1), 1L);
				AppsFlyer.trackRichEvent(string.Format("TowerBreaker_Stage_Clear{0}_{1:D3}", towerCount+1, floorCount+1), new Dictionary<string, string>());
				
				CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(string.Format("SendFloorClear{0}_{1:D3}", towerCount+1, floorCount+1), true);
			}
		}	
        

		// Incremented before saving, so the stored value is the floor just reached, and it is
		// written only when higher than the best so far.
		floorCount++;
        int lastFloor = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("LastFloorCount", 0);
        if (lastFloor < towerCount * 111 + floorCount)
        {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("LastFloorCount", towerCount * 111 + floorCount);
        }

        // A null result means the tower has no more floors: the result screen opens and
        // isFloorCliming stays set, so further SetEndBattle calls raise nothing.
        currentFloor = currentTower.SetNextFloor();

        if (currentFloor != null)
        {
            currentFloor.SetBackground();
            // Reaching the top floor hides the top gradation and switches the music to the boss
            // track.
            if (currentFloor.isTop)
            {
                UIManager.instance.ShowTopGradation(false);

                SoundManager.instance.PlayBGM("bgm_boss");
            }
            isFloorCliming = false;
            return true;
        }
        else
        {
            UIManager.instance.ShowResult(true);
            return false;
        }
    }

    public void AddSkull(int count)
    {
        // Writes the pref directly rather than through the skullCount setter, so SetSkullText is
        // not called here; AddGoldSkull does the same.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("Skull", skullCount + count);
    }
    public void AddGoldSkull(int count)
    {
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("GoldSkull", goldSkullCount + count);
    }

    public void AddSoul(int count)
    {
        // The count-up animation is started from the old value before soulCount is incremented;
        // swapping the two lines would animate from the new total.
        UIManager.instance.StartCoroutine(UIManager.instance.TextCountCoroutine(UIManager.instance.text_SoulCount, soulCount, soulCount + count));
        soulCount += count;
    }

    public void SetTower(int num)
    {
        // Sets only the tower index; floorCount and currentFloor are left unchanged.
        towerCount = num;
    }
}
