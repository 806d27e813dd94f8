/*
 * Drives a world-map screen where the player picks a tower and then a floor, with unlocks read
 * from saved progress counters. Enabling the screen sets up the tower buttons, ShowTower opens one
 * tower's floor panel and boss preview, and a floor click leads to GoToTower, which starts the
 * game at a stage number built from the tower and the floor. Each tower has a 30-minute boss
 * cooldown counted from a saved kill time. During the cooldown, BossCooltimeCoroutine keeps
 * GameManager's isBossEnable flag false, and that flag decides whether a floor click first shows a
 * respawn popup.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class UI_WorldMap : MonoBehaviour {
	public GameObject obj_Tower;
	public Camera camera_RT_Boss;
	public GameObject[] arrObj_BossCharacter;
	public Text text_TowerTitle;
	public Button[] arrButton_Tower;
	public Button[] arrButton_Floor;
	
	[Header("Boss Cooltime")]
	public TextMeshProUGUI text_Cooltime;
	public TextMeshProUGUI text_CooltimeCount;

	private int selectedTowerNum;
	private int floorNum;
	
	private void OnEnable()
	{
		obj_Tower.SetActive(false);

		int lastTowerCount = ObscuredPrefs.GetInt("LastTowerCount", 0);
		
		// A tower is unlocked when its index is at most the saved tower count, so with a count of
		// 0 only tower 0 is usable.
		for (int i = 0; i < arrButton_Tower.Length; i++)
		{
			arrButton_Tower[i].interactable = (lastTowerCount >= i);
			arrButton_Tower[i].transform.GetChild(0).GetComponent<Image>().color = arrButton_Tower[i].interactable ? Color.white : Color.gray;
		}
		
		// This runs after the loop, so towers 3 and 4 stay locked whatever the saved count is.
		// Their icon colour is still the one the loop set.
		arrButton_Tower[3].interactable = false;
		arrButton_Tower[4].interactable = false;
	}

	private void OnDisable()
	{
		for (int i = 0; i < arrObj_BossCharacter.Length; i++)
		{
			if (arrObj_BossCharacter[i] != null && arrObj_BossCharacter[i].activeSelf)
			{
				arrObj_BossCharacter[i].SetActive(false);
			}
		}
	}
	
	public void ShowTower(int towerNum)
	{
		this.selectedTowerNum = towerNum;
		// Stops the countdown of a tower shown before.
		StopAllCoroutines();
		
		for(int i=0;i<arrObj_BossCharacter.Length;i++)
		{
			arrObj_BossCharacter[i].SetActive(i == towerNum);
		}

		camera_RT_Boss.enabled = true;
		
		obj_Tower.SetActive(true);		

		int lastFloorCount = ObscuredPrefs.GetInt("LastFloorCount", 0);
		
		//Floor1
		arrButton_Floor[0].interactable = true;

		//Floor2
		arrButton_Floor[1].interactable = (lastFloorCount >= (111 * towerNum + 20));
		arrButton_Floor[1].GetComponent<Image>().color = arrButton_Floor[1].interactable ? Color.white : Color.gray;
	
		//Floor3
		arrButton_Floor[2].interactable = (lastFloorCount >= (111 * towerNum + 40));
		arrButton_Floor[2].GetComponent<Image>().color = arrButton_Floor[2].interactable ? Color.white : Color.gray;

		//Floor4
		arrButton_Floor[3].interactable = (lastFloorCount >= (111 * towerNum + 60));
		arrButton_Floor[3].GetComponent<Image>().color = arrButton_Floor[3].interactable ? Color.white : Color.gray;

		//Floor5
		arrButton_Floor[4].interactable = (lastFloorCount >= (111 * towerNum + 80));
		arrButton_Floor[4].GetComponent<Image>().color = arrButton_Floor[4].interactable ? Color.white : Color.gray;
		
		//Floor6
		arrButton_Floor[5].interactable = (lastFloorCount >= (111 * towerNum + 100));
		arrButton_Floor[5].GetComponent<Image>().color = arrButton_Floor[5].interactable ? Color.white : Color.gray;
		
		text_TowerTitle.text = JsonManager.instance.GetLanguageText(string.Format("TOWER_NAME_{0}", towerNum));

		string key = "BossKilledTime" + towerNum;
		// With no saved kill time, DateTime.MinValue is used, which makes the cooldown check below
		// count as already expired.
		DateTime date = DateTime.Parse(ObscuredPrefs.GetString(key, DateTime.MinValue.ToString()));

		// The span is negative while less than 30 minutes have passed since the kill.
		TimeSpan span = DateTime.Now.Subtract(date.AddMinutes(30));
		if (span.TotalSeconds < 0f)
		{
			StartCoroutine(BossCooltimeCoroutine(date));
		}
		else
		{
			text_Cooltime.gameObject.SetActive(false);
			text_CooltimeCount.gameObject.SetActive(false);

			SpriteRenderer[] sr = arrObj_BossCharacter[selectedTowerNum].GetComponentsInChildren<SpriteRenderer>();
			for (int i = 0; i < sr.Length; i++)
			{
				sr[i].color = Color.white;
			}

			GameManager.instance.isBossEnable = true;
		}
	}

	IEnumerator BossCooltimeCoroutine(DateTime date)
	{
		GameManager.instance.isBossEnable = false;
		WaitForSeconds wait = new WaitForSeconds(1f);
		
		// The date becomes the end of the cooldown, so the span stays negative until that moment.
		date = date.AddMinutes(30);
		TimeSpan span = DateTime.Now.Subtract(date);

		text_Cooltime.gameObject.SetActive(true);
		text_CooltimeCount.gameObject.SetActive(true);
		SpriteRenderer[] arrSR = arrObj_BossCharacter[selectedTowerNum].GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < arrSR.Length; i++)
		{
			arrSR[i].color = Color.gray;
		}
		
		while(span.TotalSeconds < 0f)
		{
			// While the span is negative its parts are negative too, so Abs is applied. With 5 min
			// 3 s left the span is -00:05:03 and the text shows "05:03".
			text_CooltimeCount.text = string.Format("{0:D2}:{1:D2}", Mathf.Abs(span.Minutes), Mathf.Abs(span.Seconds));
			yield return wait;
			span = DateTime.Now.Subtract(date);
		}
		text_Cooltime.gameObject.SetActive(false);
		text_CooltimeCount.gameObject.SetActive(false);
		
		for (int i = 0; i < arrSR.Length; i++)
		{
			arrSR[i].color = Color.white;
		}
		
		GameManager.instance.isBossEnable = true;
	}
	
	public void Click_SelectFloorButton(int num)
	{
		SoundManager.instance.Play("ui_btn_click");
		this.floorNum = num;
		
		// While the boss is on cooldown, GoToTower is handed to the popup as its callback instead
		// of being run directly.
		if (GameManager.instance.isBossEnable == false)
		{
			UIManager.instance.ShowPopup(JsonManager.instance.GetLanguageText("BOSS_RESPAWN"), GoToTower);
			return;
		}
		GoToTower();
	}

	public void GoToTower()
	{
		// For tower 2, floor index 1, this gives stage 111*2 + 20 = 242.
		GameManager.instance.GameStart((111 * selectedTowerNum) + (20 * floorNum));

		for (int i = 0; i < arrObj_BossCharacter.Length; i++)
		{
			arrObj_BossCharacter[i].SetActive(false);
		}

		obj_Tower.SetActive(false);
		GameManager.instance.playerController.PPController.SetBlur(false);
		GameManager.instance.cameraController.cam_Boss.enabled = false;
		
		this.gameObject.SetActive(false);
	}
}
