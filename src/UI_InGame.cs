/*
 * Drives the end-of-run result panel. ShowResult starts a coroutine that blurs the view, hides the
 * count displays and opens the panel; on a failed run it may first wait on an interstitial ad. It
 * then reveals the title, the multiplied skull reward, the exit button and one chest icon per
 * entry, 0.2 seconds apart. Click_ResultButton either loads the "Main" scene or shows a rewarded
 * video whose callback adds adWithSkullCount skulls and then loads "Main". The coroutine sets that
 * field just before it activates the ad button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UI_InGame : MonoBehaviour {

	public GameObject obj_NamedCount;
	public GameObject obj_MinionCount;

	[Header ("Result")]
	public GameObject obj_Result;
	public Animator ani_ResultBG;
	public Text text_ResultTitle;
	public Button button_ResultOK;
	public Text text_ResultSkull;
	public Button button_ResultAD;
	public Text text_ResultSkullFactor;
	public Text text_ResultSkullFactorResult;
	public Transform ts_GridResultChest;
	public GameObject pref_ResultChest;
	/// <summary>
	/// Each chest number takes the sprite of the first entry whose inclusive minNum..maxNum range
	/// holds it; a number no entry covers keeps the prefab's own sprite.
	/// </summary>
	public ChestIcon[] arrIcons;
	[System.Serializable]
	public class ChestIcon {
		public int minNum;
		public int maxNum;
		public Sprite sprite;
	}
	public Button button_pause;

	int adWithSkullCount;

	/// <summary>
	/// Ends the interstitial wait loop; set either by Continue when the ad reports back or by the
	/// timeout.
	/// </summary>
	bool isContinue;

	/// <summary>
	/// Hides the reveal elements on every enable, so the result sequence always starts from a
	/// hidden state.
	/// </summary>
	void OnEnable() {
		obj_Result.SetActive(false);
		text_ResultTitle.gameObject.SetActive(false);
		button_ResultAD.gameObject.SetActive(false);
		button_ResultOK.gameObject.SetActive(false);
	}

	public void ShowResult(bool isComplete, int skullCount, int skullFactor, int[] arrChestNum) {
		StartCoroutine(ShowResultCoroutine(isComplete, skullCount, skullFactor, arrChestNum));
	}
	public void Continue(bool isComplete) {
		isContinue = true;
	}
	IEnumerator ShowResultCoroutine(bool isComplete, int skullCount, int skullFactor, int[] arrChestNum) {
		button_pause.interactable = false;
		GameManager.instance.playerController.PPController.SetBlur(true);

		obj_NamedCount.SetActive(false);
		obj_MinionCount.SetActive(false);

		obj_Result.SetActive(true);
		if(isComplete) {
			ani_ResultBG.SetTrigger("Complete");
		}
		SoundManager.instance.Play(isComplete ? "ui_result_conquest" : "ui_result_death");

		// show MP interstitial
		isContinue = false;
		// Interstitials appear only after a failed run, when "NoAds" is unset and "Tutorial2" is
		// set; if none is ready, one is requested for a later run instead.
		if((isComplete == false) && !CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("NoAds", false) && CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("Tutorial2", false)) {
			if(MopubCommunicator.Instance.hasInsterstital()) {
				Dictionary<string, string> dic = new Dictionary<string, string>();
				AppsFlyer.trackRichEvent("TowerBreaker_ADS_Watch_IS", dic);
				AppsFlyer.trackRichEvent("TowerBreaker_ADS_Watch_AD", dic);
				MopubCommunicator.Instance.showInterstitial(Continue);
				// The loop ends at the callback or once about 2 seconds of frame time have passed,
				// so a callback that never arrives cannot stall the result screen.
				float time = 0.0f;
				while(isContinue == false) {
					time += Time.deltaTime;
					if(time >= 2.0f)
						isContinue = true;
					yield return null;
				}
			}
			else {
				MopubCommunicator.Instance.loadInterstitial();
			}
		}

		text_ResultTitle.gameObject.SetActive(true);
		text_ResultTitle.text = JsonManager.instance.GetLanguageText(isComplete ? "COMPLETE" : "YOU_DIED");

		yield return new WaitForSeconds(0.2f);

		button_ResultAD.gameObject.SetActive(true);
		text_ResultSkullFactor.text = string.Format("x{0}", skullFactor);
		// The value shown here is the one the ad reward pays out; for example, 12 skulls with
		// factor 3 gives 36.
		adWithSkullCount = skullCount * skullFactor;
		text_ResultSkullFactorResult.text = string.Format("{0}", adWithSkullCount);

		yield return new WaitForSeconds(0.2f);

		button_ResultOK.gameObject.SetActive(true);
		text_ResultSkull.text = JsonManager.instance.GetLanguageText("EXIT");

		yield return new WaitForSeconds(0.2f);

		for(int i = 0; i < arrChestNum.Length; ++i) {
			GameObject obj = Instantiate(pref_ResultChest, Vector3.zero, Quaternion.identity, ts_GridResultChest);
			RectTransform rts = obj.GetComponent<RectTransform>();
			Vector3 pos = rts.localPosition;
			// Lays chests out in rows of five, 100 units apart, with rows 200 units lower; for i =
			// 7 this gives x = 0 and y = -350.
			pos.x = -200 + (100 * (i % 5));
			pos.y = -150 + (-200 * (i / 5));
			pos.z = 0.0f;
			rts.localPosition = pos;
			for(int j = 0; j < arrIcons.Length; ++j) {
				if(arrChestNum[i] >= arrIcons[j].minNum && arrChestNum[i] <= arrIcons[j].maxNum) {
					Image chestImage = obj.GetComponent<Image>();
					chestImage.sprite = arrIcons[j].sprite;
					chestImage.SetNativeSize();
					break;
				}
			}
			yield return new WaitForSeconds(0.2f);
		}
	}

	public void Click_ResultButton (bool isWithAD) {
		SoundManager.instance.Play("ui_btn_click");
		if(isWithAD == true) {
			// With "NoAds" set, the reward is paid at once and no video is shown.
			if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("NoAds", false)) {
				Callback_AD_ResultButton();
			}
			else {
				Dictionary<string, string> dic = new Dictionary<string, string>();
				AppsFlyer.trackRichEvent("TowerBreaker_ADS_Watch_RV", dic);
				AppsFlyer.trackRichEvent("TowerBreaker_ADS_Watch_AD", dic);
				// The stored count stops at 3, so the "3time" event fires only on the watch that
				// first reaches 3.
				int adCount = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("AD_Count", 0);
				if(adCount < 3) {
					++ adCount;
					CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("AD_Count", adCount);
					if(adCount >= 3)
						AppsFlyer.trackRichEvent("TowerBreaker_ADS_Watch_3time", dic);
				}
				GoogleAnalyticsV3.instance.LogEvent("Purchase", "_ADS", "_ResultSkull", 1);
				MopubCommunicator.Instance.showVideo(Callback_AD_ResultButton);
			}
		}
		else {
			SceneManager.LoadScene("Main");
		}
	}

	public void Callback_AD_ResultButton() {
		GameManager.instance.AddSkull(adWithSkullCount);
		SceneManager.LoadScene("Main");
	}

}
