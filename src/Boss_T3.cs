/*
 * Runs a timed boss fight. Initialize scales HP and resets the timer and visuals, and SetAttack
 * starts one AttackCoroutine that picks random attack patterns while the player lives. Update
 * counts the timer down only while that coroutine handle is set; at zero it stops the fight and
 * calls Dash, which plays a scripted finishing blast. HitDamage lowers HP and restarts a short
 * colour flash in HitCoroutine, and on a killing blow calls Death, which saves kill progress,
 * grants a chest and starts the ragdoll and chest animation. iEnumeratorAttack serves as both the
 * coroutine handle and the "fight running" flag shared by Update, SetAttack, HitDamage and Death.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class Boss_T3 : CharacterController
{
	#region Variables

	public Animator ani_Dwarf;

	[Header("Boss T3")]
	public int bossNum;
	public Vector3 startPos;
	public GameObject obj_RegDoll;
	public Rigidbody2D[] arrRg2D;
	public GameObject[] arrObj_Warning;
	public GameObject obj_Skill2;
	/// <summary>
	/// Non-null only while AttackCoroutine is running; Update ticks the timer only while it is set,
	/// and SetAttack refuses to start a second coroutine while it is set.
	/// </summary>
	IEnumerator iEnumeratorAttack;

	SpriteRenderer[] arrSR;
	/// <summary>
	/// Orange tint a hit starts from; HitCoroutine fades it back to white over 0.1 seconds.
	/// </summary>
	Color colorHit = new Color(1f, 0.5f, 0f, 1f);

	public GameObject obj_EyeRedLine;

	public float hpFactor = 1f;

	/// <summary>
	/// The inspector value is replaced in Awake by DataManager.BOSS_TIME, so this default only
	/// applies if Awake has not run.
	/// </summary>
	public float totalTime = 60;

	public Transform ts_Box;
	/// <summary>
	/// Chest id added to the inventory and the result list in Death.
	/// </summary>
	public int chestNum = 100005;
	float currentTime;

	IEnumerator iEnumeratorHit;
	bool isAttacking;
	/// <summary>
	/// Set true only during the ten-strike burst in DashCoroutine.
	/// </summary>
	bool isFinalAttackOn;

	/// <summary>
	/// Seconds left at or below which Update calls the UI countdown effect every frame, e.g. from
	/// 10.0 down to 0.
	/// </summary>
	int countDown = 10;

	#endregion

	#region Functions

	void Awake()
	{
		startPos = transform.position;
		// Cached once, so HitCoroutine and the timeout branch only recolour sprites that exist at
		// Awake.
		arrSR = GetComponentsInChildren<SpriteRenderer>();
		totalTime = DataManager.instance.BOSS_TIME;
	}

	void Update()
	{
		// The timer freezes while paused, before SetAttack, after Death clears the handle and once
		// the player's HP reaches zero.
		if (!isPause && iEnumeratorAttack != null && GameManager.instance.playerController.currentHP > 0)
		{
			currentTime -= Time.deltaTime;

			UIManager.instance.SetBossHP(currentHP, hp, currentTime, totalTime);
			if (currentTime <= countDown)
			{
				UIManager.instance.BossCountDownEffect(currentTime);
			}

			// On timeout the attack loop and any hit flash are stopped. Colours are reset because
			// a flash stopped partway would leave the sprites tinted. Returning right after Dash
			// ensures nothing else runs this frame.
			if (currentTime <= 0f)
			{
				StopCoroutine(iEnumeratorAttack);
				iEnumeratorAttack = null;

				if (iEnumeratorHit != null)
				{
					StopCoroutine(iEnumeratorHit);
					iEnumeratorHit = null;

					for (int i = 0; i < arrSR.Length; i++)
					{
						arrSR[i].color = Color.white;
					}
				}

				Dash();
				return;
			}
		}
	}

	public override void Initialize()
	{
		GetComponent<Collider2D>().enabled = true;

		currentTime = totalTime;
		// Multiplies hp in place by the factor, then fills current HP to the scaled value.
		hp *= DataManager.instance.BOSS_HP_FACTOR[2];
		_currentHP = hp;
		moveSpeed = 0f;

		// Shows the body child again, which DeathCoroutine hides.
		transform.GetChild(0).gameObject.SetActive(true);

		obj_RegDoll.SetActive(false);

		// Undoes the darkening that DeathCoroutine leaves on the ragdoll sprites.
		var arrSR_RegDoll = obj_RegDoll.GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < arrSR_RegDoll.Length; i++)
		{
			arrSR_RegDoll[i].color = Color.white;
		}
	}

	public override void Attack()
	{
		// Contact damage lands only when the shield is inactive and the boss is less than 2 units
		// right of the player. For example, boss x 10 and player x 8.5 give 1.5, so the hit and
		// push apply.
		if (GameManager.instance.playerController.currentHP > 0f &&
			!GameManager.instance.playerController.ts_Shield.gameObject.activeSelf)
		{
			if (transform.position.x - GameManager.instance.playerController.transform.position.x < 2f)
			{
				GameManager.instance.playerController.HitDamage(HIT.NORMAL, attackPower);
				GameManager.instance.playerController.Push();
			}
		}
	}

	/// <summary>
	/// Records the kill time and a first-kill flag with its own timestamp, adds the chest and
	/// advances tower progress. It then stops the attack loop, which also freezes the timer in
	/// Update, and starts the death animation.
	/// </summary>
	public override void Death()
	{
		SoundManager.instance.StopBGM();
		SoundManager.instance.Play("boss_common_dead");

		GoogleAnalyticsV3.instance.LogEvent("Game", "_Boss", "_BossClearC", 1);
		ObscuredPrefs.SetString(string.Format("BossKilledTime{0}", bossNum), DateTime.Now.ToString());
		if (!ObscuredPrefs.GetBool(string.Format("FirstKillBoss{0}", bossNum)))
		{
			ObscuredPrefs.SetBool(string.Format("FirstKillBoss{0}", bossNum), true);
			ObscuredPrefs.SetString(string.Format("BossPackageTime{0}", bossNum), DateTime.Now.ToString());
		}
		InventoryManager.instance.AddChest(chestNum, false);
		UIManager.instance.listResultChestNum.Add(chestNum);

		int lastTowerCount = ObscuredPrefs.GetInt("LastTowerCount", 0);
		// Progress only moves forward when this boss is the next one. With LastTowerCount 3,
		// bossNum 3 saves 4, while bossNum 2 leaves it unchanged.
		if (lastTowerCount == bossNum)
		{
			lastTowerCount++;
			ObscuredPrefs.SetInt("LastTowerCount", lastTowerCount);
		}

		if (iEnumeratorAttack != null)
		{
			StopCoroutine(iEnumeratorAttack);
			iEnumeratorAttack = null;
		}

		// The battle is ended only if the floor reports it is clear, so other remaining monsters
		// keep the fight going.
		if (GameManager.instance.currentFloor.IsClear())
		{
			GameManager.instance.SetEndBattle();
		}
		StartCoroutine(DeathCoroutine());

		if (UIManager.instance.iEnumeratorBossCountDownFlashEffect != null)
		{
			UIManager.instance.StopCoroutine(UIManager.instance.iEnumeratorBossCountDownFlashEffect);
			UIManager.instance.iEnumeratorBossCountDownFlashEffect = null;
		}
	}

	IEnumerator DeathCoroutine()
	{
		// Turns the collider off so the corpse takes no further hits, and sets gravity to zero so
		// the body does not fall.
		GetComponent<Collider2D>().enabled = false;

		rb.gravityScale = 0;

		transform.GetChild(0).gameObject.SetActive(false);
		transform.GetChild(1).gameObject.SetActive(false);

		obj_RegDoll.SetActive(true);

		var targetPos = Camera.main.ScreenToWorldPoint(UIManager.instance.chestScreenPos);

		// The first ragdoll body gets a fixed strong launch, 350 times (1, 1.5) with torque 90.
		// The others get random weaker pushes, so the pieces scatter differently each time.
		for (int i = 0; i < arrRg2D.Length; i++)
		{
			if (i == 0)
			{
				arrRg2D[i].AddForce(new Vector2(1f, 1.5f) * 350f);
				arrRg2D[i].AddTorque(90f);
			}
			else
			{
				arrRg2D[i].AddForce(new Vector2(Random.Range(0.3f, 1f), 1.5f) * Random.Range(50f, 150f));
				arrRg2D[i].AddTorque(Random.Range(5f, 25f));
			}
		}

		// WaitForSeconds uses scaled time, so at half speed this slow motion lasts about two real
		// seconds.
		Time.timeScale = 0.5f;
		yield return new WaitForSeconds(1f);
		Time.timeScale = 1f;

		var t = 0f;
		ts_Box.gameObject.SetActive(true);

		var color = Color.white;
		var arrSR_RegDoll = obj_RegDoll.GetComponentsInChildren<SpriteRenderer>();
		// Over one second the ragdoll darkens from white to 0.5 grey. Meanwhile the chest eases
		// toward the UI chest position by a fraction of deltaTime times 3 each frame, so it may
		// not fully arrive before it is hidden.
		while (t < 1f)
		{
			color.r = Mathf.Lerp(1f, 0.5f, t);
			color.g = Mathf.Lerp(1f, 0.5f, t);
			color.b = Mathf.Lerp(1f, 0.5f, t);

			for (int i = 0; i < arrSR_RegDoll.Length; i++)
			{
				arrSR_RegDoll[i].color = color;
			}

			ts_Box.position = Vector3.Lerp(ts_Box.position, targetPos, Time.deltaTime * 3);

			t += Time.deltaTime;
			yield return null;
		}

		ts_Box.gameObject.SetActive(false);
		UIManager.instance.SetChestText(true);
	}

	public override bool HitDamage(HIT hit, float damage)
	{
		// Hits are ignored after timeout or once dead. The method returns true only for the
		// killing blow.
		if (currentTime <= 0f || _currentHP <= 0)
		{
			return false;
		}

		PoolManager.instance.ActivateObject("Blood", transform.position + Vector3.back + Vector3.up * 0.5f + (Vector3)(UnityEngine.Random.insideUnitCircle * 0.25f));

		ShowDamageText(damage, hit == HIT.CRITICAL);

		_currentHP -= damage;
		// Clamped so overkill damage leaves HP at 0 instead of below it.
		_currentHP = Mathf.Clamp(_currentHP, 0f, hp);
		UIManager.instance.SetBossHP(currentHP, hp, currentTime, totalTime);

		if (_currentHP <= 0)
		{
			_currentHP = 0f;
			Death();

			return true;
		}
		else
		{
			// Any running flash is restarted, so every hit begins at full orange.
			if (iEnumeratorHit != null)
			{
				StopCoroutine(iEnumeratorHit);
				iEnumeratorHit = null;
			}

			iEnumeratorHit = HitCoroutine();
			StartCoroutine(iEnumeratorHit);
		}

		return false;
	}

	IEnumerator HitCoroutine()
	{
		var t = 0f;
		while (t < 0.1f)
		{
			// The colour lerps from orange to white by t over 0.1; at t 0.05 it is halfway.
			var hitColor = Color.Lerp(colorHit, Color.white, t / 0.1f);
			for (int i = 0; i < arrSR.Length; i++)
			{
				arrSR[i].color = hitColor;
			}

			t += Time.deltaTime;
			yield return null;
		}

		for (int i = 0; i < arrSR.Length; i++)
		{
			arrSR[i].color = Color.white;
		}

		// Clears the handle so the timeout branch in Update does not try to stop a finished flash.
		iEnumeratorHit = null;
	}

	public override void SetAttack()
	{
		if (currentTime > 0f &&
		GameManager.instance.playerController.currentHP > 0f &&
		iEnumeratorAttack == null)
		{
			iEnumeratorAttack = AttackCoroutine();
			StartCoroutine(iEnumeratorAttack);
			UIManager.instance.SetBossHP(currentHP, hp, currentTime, totalTime);
		}
	}

	/// <summary>
	/// Waits 3 seconds, then loops while the player lives, picking one of four patterns with 25
	/// percent odds each. The isPause loops between steps are needed because WaitForSeconds does
	/// not know about isPause. Warnings 0 and 1 only appear while the fixed key FirstKillBoss2 is
	/// false, whatever bossNum is.
	/// </summary>
	IEnumerator AttackCoroutine()
	{
		yield return new WaitForSeconds(3f);

		while (GameManager.instance.playerController.currentHP > 0)
		{
			if (!isPause)
			{
				var rnd = Random.value;
				// The swing pattern moves marker 2 onto marker 1 and drops the strike 3 units left
				// of the boss.
				if (rnd < 0.25f)
				{
					while (isPause)
					{
						yield return null;
					}
					if (!ObscuredPrefs.GetBool("FirstKillBoss2"))
					{
						arrObj_Warning[0].SetActive(true);
					}
					yield return new WaitForSeconds(0.5f);
					while (isPause)
					{
						yield return null;
					}
					if (!ObscuredPrefs.GetBool("FirstKillBoss2"))
					{
						arrObj_Warning[1].SetActive(true);
					}
					yield return new WaitForSeconds(0.5f);
					while (isPause)
					{
						yield return null;
					}
					animator.SetTrigger("Attack");
					yield return new WaitForSeconds(1f);
					while (isPause)
					{
						yield return null;
					}
					SoundManager.instance.Play("boss_T3_dragonswing");
					yield return new WaitForSeconds(0.53f);
					while (isPause)
					{
						yield return null;
					}
					arrObj_Warning[2].transform.position = arrObj_Warning[1].transform.position;
					arrObj_Warning[2].SetActive(true);
					yield return new WaitForSeconds(0.87f);
					while (isPause)
					{
						yield return null;
					}
					Instantiate(obj_Skill2, transform.position + Vector3.left * 3, Quaternion.identity);
					SoundManager.instance.Play("boss_T3_thunder");
					yield return new WaitForSeconds(0.1f);
					while (isPause)
					{
						yield return null;
					}
					if (GameManager.instance.playerController.currentHP > 0f &&
						!GameManager.instance.playerController.ts_Shield.gameObject.activeSelf)
					{
						// Unlike Attack, this strike hits only a player more than 2 units left of
						// the boss.
						if (transform.position.x - GameManager.instance.playerController.transform.position.x > 2f)
						{
							GameManager.instance.playerController.HitDamage(HIT.NORMAL, attackPower);
						}
					}

					yield return new WaitForSeconds(1f);
				}
				else if (rnd < 0.5f)
				{
					while (isPause)
					{
						yield return null;
					}
					if (!ObscuredPrefs.GetBool("FirstKillBoss2"))
					{
						arrObj_Warning[0].SetActive(true);
					}
					yield return new WaitForSeconds(0.5f);
					ani_Dwarf.SetTrigger("Attack");
					yield return new WaitForSeconds(1.8f);
				}
				else if (rnd < 0.75f)
				{
					while (isPause)
					{
						yield return null;
					}
					var isLongAttack = Random.value < 0.5f;
					arrObj_Warning[2].transform.position = arrObj_Warning[isLongAttack ? 1 : 0].transform.position;
					arrObj_Warning[2].SetActive(true);
					yield return new WaitForSeconds(0.4f);
					while (isPause)
					{
						yield return null;
					}
					animator.SetTrigger("Breath");
					yield return new WaitForSeconds(0.87f);
					SoundManager.instance.Play("boss_T3_lightning_roar");
					while (isPause)
					{
						yield return null;
					}
					Instantiate(obj_Skill2, arrObj_Warning[isLongAttack ? 1 : 0].transform.position, Quaternion.identity);
					SoundManager.instance.Play("boss_T3_thunder");
					yield return new WaitForSeconds(0.1f);
					while (isPause)
					{
						yield return null;
					}
					if (GameManager.instance.playerController.currentHP > 0f &&
						!GameManager.instance.playerController.ts_Shield.gameObject.activeSelf)
					{
						if (isLongAttack ? transform.position.x - GameManager.instance.playerController.transform.position.x > 2f :
						transform.position.x - GameManager.instance.playerController.transform.position.x <= 2f)
						{
							GameManager.instance.playerController.HitDamage(HIT.NORMAL, attackPower);
						}
					}
					isLongAttack = Random.value < 0.5f;
					arrObj_Warning[2].transform.position = arrObj_Warning[isLongAttack ? 1 : 0].transform.position;
					arrObj_Warning[2].SetActive(true);
					yield return new WaitForSeconds(0.87f);
					while (isPause)
					{
						yield return null;
					}
					Instantiate(obj_Skill2, arrObj_Warning[isLongAttack ? 1 : 0].transform.position, Quaternion.identity);
					SoundManager.instance.Play("boss_T3_thunder");
					yield return new WaitForSeconds(0.1f);
					while (isPause)
					{
						yield return null;
					}
					if (GameManager.instance.playerController.currentHP > 0f &&
						!GameManager.instance.playerController.ts_Shield.gameObject.activeSelf)
					{
						if (isLongAttack ? transform.position.x - GameManager.instance.playerController.transform.position.x > 2f :
						transform.position.x - GameManager.instance.playerController.transform.position.x <= 2f)
						{
							GameManager.instance.playerController.HitDamage(HIT.NORMAL, attackPower);
						}
					}
					isLongAttack = Random.value < 0.5f;
					arrObj_Warning[2].transform.position = arrObj_Warning[isLongAttack ? 1 : 0].transform.position;
					arrObj_Warning[2].SetActive(true);
					yield return new WaitForSeconds(0.87f);
					while (isPause)
					{
						yield return null;
					}
					Instantiate(obj_Skill2, arrObj_Warning[isLongAttack ? 1 : 0].transform.position, Quaternion.identity);
					SoundManager.instance.Play("boss_T3_thunder");
					yield return new WaitForSeconds(0.1f);
					while (isPause)
					{
						yield return null;
					}
					if (GameManager.instance.playerController.currentHP > 0f &&
						!GameManager.instance.playerController.ts_Shield.gameObject.activeSelf)
					{
						if (isLongAttack ? transform.position.x - GameManager.instance.playerController.transform.position.x > 2f :
						transform.position.x - GameManager.instance.playerController.transform.position.x <= 2f)
						{
							GameManager.instance.playerController.HitDamage(HIT.NORMAL, attackPower);
						}
					}
					yield return new WaitForSeconds(0.5f);
				}
				else
				{
					if (!ObscuredPrefs.GetBool("FirstKillBoss2"))
					{
						arrObj_Warning[0].SetActive(true);
					}
					yield return new WaitForSeconds(0.5f);
					ani_Dwarf.SetTrigger("Attack2");
					yield return new WaitForSeconds(1.8f);
				}
				// Realtime wait, so the gap between patterns ignores timeScale changes such as the
				// death slow motion.
				yield return new WaitForSecondsRealtime(UnityEngine.Random.Range(0.5f, 1f));
			}
			else
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// StopAllCoroutines halts every coroutine on this component, including any hit flash, before
	/// the finish runs.
	/// </summary>
	public void Dash()
	{
		SoundManager.instance.StopBGM();
		StopAllCoroutines();
		StartCoroutine(DashCoroutine());
	}

	/// <summary>
	/// Freezes the player and the floor's monsters for one second, resumes them, and hides all
	/// warnings. It then plays the finish animations and disables the floor wall collider. Ten
	/// strikes step left 0.35 units every 0.1 seconds, covering offsets 0 to 3.15, and the player
	/// then takes 5 damage whatever their position or shield.
	/// </summary>
	IEnumerator DashCoroutine()
	{
		if (obj_EyeRedLine != null)
		{
			SoundManager.instance.Play("boss_common_finish");
			obj_EyeRedLine.SetActive(true);
			obj_EyeRedLine.transform.rotation = Quaternion.identity;
		}

		GameManager.instance.playerController.Pause();
		GameManager.instance.currentFloor.PauseMonster(false);

		yield return new WaitForSeconds(1f);

		GameManager.instance.currentFloor.ResumeMonster();

		if (obj_EyeRedLine != null)
		{
			obj_EyeRedLine.SetActive(false);
		}

		for (int i = 0; i < arrObj_Warning.Length; i++)
		{
			arrObj_Warning[i].SetActive(false);
		}

		animator.SetTrigger("Finish");
		ani_Dwarf.SetTrigger("Finish");

		GameManager.instance.currentFloor.col_Wall.enabled = false;

		yield return new WaitForSeconds(1f);
		isFinalAttackOn = true;
		SoundManager.instance.Play("boss_T3_breath-finish");
		for (int i = 0; i < 10; i++)
		{
			Instantiate(obj_Skill2, transform.position + Vector3.left * 0.35f * i, Quaternion.identity);
			yield return new WaitForSeconds(0.1f);
		}
		GameManager.instance.playerController.HitDamage(HIT.NORMAL, 5);
		yield return new WaitForSeconds(0.4f);
		animator.SetTrigger("Idle");
		isFinalAttackOn = false;
	}

	/// <summary>
	/// The dwarf animator is frozen and restored alongside the base animator and velocity.
	/// </summary>
	public override void Pause()
	{
		base.Pause();
		ani_Dwarf.speed = 0f;
	}

	public override void Resume()
	{
		base.Resume();
		ani_Dwarf.speed = 1f;
	}

	#endregion
}
