/*
 * Applies restored or granted store purchases. Each Restore_ method acts only when isComplete is
 * true. The one-time packs first check an ObscuredPrefs flag and, if it is unset, queue a command
 * string. The gold skull methods add to GameManager.instance.goldSkullCount at once. Queued
 * commands are applied by Dequeue only while the scene with build index 1 is active: immediately
 * if it already is, otherwise when OnSceneLoaded sees that scene load. The object survives scene
 * loads, so pending commands stay queued until then.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class RestoreManager : MonoBehaviour
{
    public static RestoreManager instance;

    /// <summary>
    /// Pending command strings, applied in the order they were queued.
    /// </summary>
    Queue<string> queue;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        DontDestroyOnLoad(gameObject);

        queue = new Queue<string>();

        // OnSceneLoaded is called for every scene load from here on and drains the queue when
        // build index 1 loads.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// Dequeue sets the noads_pack flag checked here once it applies the command; after that the
    /// pack is not queued again.
    /// </summary>
    public void Restore_NoAds_Pack(bool isComplete)
    {
        if (isComplete)
        {
            if (ObscuredPrefs.GetBool("noads_pack", false) == false)
            {
                queue.Enqueue("noads_pack");

                // In any other scene the command stays queued until build index 1 loads.
                if (SceneManager.GetActiveScene().buildIndex == 1)
                {
                    Dequeue();
                }
            }
        }
    }

    /// <summary>
    /// Checks the soul_pack flag, which Dequeue sets when it applies this pack.
    /// </summary>
    public void Restore_Soul_Pack(bool isComplete)
    {
        if (isComplete)
        {
            if (ObscuredPrefs.GetBool("soul_pack", false) == false)
            {
                queue.Enqueue("soul_pack");

                if (SceneManager.GetActiveScene().buildIndex == 1)
                {
                    Dequeue();
                }
            }
        }
    }

    /// <summary>
    /// Checks the armor_pack flag, which Dequeue sets when it applies this pack.
    /// </summary>
    public void Restore_Armor_Pack(bool isComplete)
    {
        if (isComplete)
        {
            if (ObscuredPrefs.GetBool("armor_pack", false) == false)
            {
                queue.Enqueue("armor_pack");

                if (SceneManager.GetActiveScene().buildIndex == 1)
                {
                    Dequeue();
                }
            }
        }
    }

    /// <summary>
    /// The pref key checked here, BossPackageBuyed0, differs from the queued name; the queued name
    /// is what selects the case in Dequeue.
    /// </summary>
    public void Restore_Boss_Pack_0(bool isComplete)
    {
        if (isComplete)
        {
            if (ObscuredPrefs.GetBool("BossPackageBuyed0", false) == false)
            {
                queue.Enqueue("boss_package_0");

                if (SceneManager.GetActiveScene().buildIndex == 1)
                {
                    Dequeue();
                }
            }
        }
    }

    public void Restore_Boss_Pack_1(bool isComplete)
    {
        if (isComplete)
        {
            if (ObscuredPrefs.GetBool("BossPackageBuyed1", false) == false)
            {
                queue.Enqueue("boss_package_1");

                if (SceneManager.GetActiveScene().buildIndex == 1)
                {
                    Dequeue();
                }
            }
        }
    }

    public void Restore_Boss_Pack_2(bool isComplete)
    {
        if (isComplete)
        {
            if (ObscuredPrefs.GetBool("BossPackageBuyed2", false) == false)
            {
                queue.Enqueue("boss_package_2");

                if (SceneManager.GetActiveScene().buildIndex == 1)
                {
                    Dequeue();
                }
            }
        }
    }

    /// <summary>
    /// Each pet restore checks its own Pet&lt;n&gt; flag, which the matching Dequeue case sets.
    /// </summary>
    public void Restore_Pet_0(bool isComplete)
    {
        if (isComplete)
        {
            if (ObscuredPrefs.GetBool("Pet0", false) == false)
            {
                queue.Enqueue("pet0");

                if (SceneManager.GetActiveScene().buildIndex == 1)
                {
                    Dequeue();
                }
            }
        }
    }

    public void Restore_Pet_1(bool isComplete)
    {
        if (isComplete)
        {
            if (ObscuredPrefs.GetBool("Pet1", false) == false)
            {
                queue.Enqueue("pet1");

                if (SceneManager.GetActiveScene().buildIndex == 1)
                {
                    Dequeue();
                }
            }
        }
    }

    public void Restore_Pet_2(bool isComplete)
    {
        if (isComplete)
        {
            if (ObscuredPrefs.GetBool("Pet2", false) == false)
            {
                queue.Enqueue("pet2");

                if (SceneManager.GetActiveScene().buildIndex == 1)
                {
                    Dequeue();
                }
            }
        }
    }

    public void Restore_Pet_3(bool isComplete)
    {
        if (isComplete)
        {
            if (ObscuredPrefs.GetBool("Pet3", false) == false)
            {
                queue.Enqueue("pet3");

                if (SceneManager.GetActiveScene().buildIndex == 1)
                {
                    Dequeue();
                }
            }
        }
    }

    public void Restore_Pet_4(bool isComplete)
    {
        if (isComplete)
        {
            if (ObscuredPrefs.GetBool("Pet4", false) == false)
            {
                queue.Enqueue("pet4");

                if (SceneManager.GetActiveScene().buildIndex == 1)
                {
                    Dequeue();
                }
            }
        }
    }

    /// <summary>
    /// Adds 250 gold skulls at once, with no flag and no queue, so each completed call adds them
    /// again.
    /// </summary>
    public void Restore_GoldSkull250(bool isComplete)
    {
        if (isComplete)
        {
            GameManager.instance.goldSkullCount += 250;
        }
    }

    public void Restore_GoldSkull650(bool isComplete)
    {
        if (isComplete)
        {
            GameManager.instance.goldSkullCount += 650;
        }
    }

    public void Restore_GoldSkull1400(bool isComplete)
    {
        if (isComplete)
        {
            GameManager.instance.goldSkullCount += 1400;
        }
    }

    public void Restore_GoldSkull4500(bool isComplete)
    {
        if (isComplete)
        {
            GameManager.instance.goldSkullCount += 4500;
        }
    }

    public void Restore_GoldSkull8000(bool isComplete)
    {
        if (isComplete)
        {
            GameManager.instance.goldSkullCount += 8000;
        }
    }

    /// <summary>
    /// Called for every loaded scene; only build index 1 drains the queue.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.buildIndex == 1)
        {
            Dequeue();
        }
    }

    /// <summary>
    /// Drains every queued command; a string with no matching case is removed with no effect.
    /// </summary>
    private void Dequeue()
    {
        while (queue.Count > 0)
        {
            string command = queue.Dequeue();

            switch (command)
            {
                // Sets both NoAds and noads_pack; the second stops Restore_NoAds_Pack from
                // queueing the pack again.
                case "noads_pack":
                    GameManager.instance.goldSkullCount += 300;
                    GameManager.instance.skullCount += 1500;
                    ObscuredPrefs.SetBool("NoAds", true);
                    ObscuredPrefs.SetBool("noads_pack", true);
                    break;
                case "soul_pack":
                    GameManager.instance.soulCount += 500;
                    GameManager.instance.goldSkullCount += 500;
                    GameManager.instance.skullCount += 5000;
                    ObscuredPrefs.SetBool("soul_pack", true);
                    break;
                // Queues chests -1 and -2 twice each through AddChest, and each of those calls
                // also refreshes the chest text.
                case "armor_pack":
                    GameManager.instance.goldSkullCount += 700;
                    InventoryManager.instance.AddChest(-1);
                    InventoryManager.instance.AddChest(-1);
                    InventoryManager.instance.AddChest(-2);
                    InventoryManager.instance.AddChest(-2);
                    ObscuredPrefs.SetBool("armor_pack", true);
                    break;
                // Each boss package adds gold skulls, three chests and the epic weapon for its
                // index, and shows the gold effect with the amount it added.
                case "boss_package_0":
                    GameManager.instance.goldSkullCount += 600;
                    InventoryManager.instance.AddChest(-2);
                    InventoryManager.instance.AddChest(-2);
                    InventoryManager.instance.AddChest(-2);

                    UIManager.instance.ShowGoldSkullEffect(MONEY.GOLDSKULL, 600);
                    UIManager.instance.AddEpicWeapon(0);
                    break;
                case "boss_package_1":
                    GameManager.instance.goldSkullCount += 700;
                    InventoryManager.instance.AddChest(-1);
                    InventoryManager.instance.AddChest(-1);
                    InventoryManager.instance.AddChest(-1);

                    UIManager.instance.ShowGoldSkullEffect(MONEY.GOLDSKULL, 700);
                    UIManager.instance.AddEpicWeapon(1);
                    break;
                case "boss_package_2":
                    GameManager.instance.goldSkullCount += 800;
                    InventoryManager.instance.AddChest(-2);
                    InventoryManager.instance.AddChest(-2);
                    InventoryManager.instance.AddChest(-2);

                    UIManager.instance.ShowGoldSkullEffect(MONEY.GOLDSKULL, 800);
                    UIManager.instance.AddEpicWeapon(2);
                    break;
                // Pet cases only set the flag that the matching Restore_Pet_ method checks.
                case "pet0":
                    ObscuredPrefs.SetBool("Pet0", true);
                    break;
                case "pet1":
                    ObscuredPrefs.SetBool("Pet1", true);
                    break;
                case "pet2":
                    ObscuredPrefs.SetBool("Pet2", true);
                    break;
                case "pet3":
                    ObscuredPrefs.SetBool("Pet3", true);
                    break;
                case "pet4":
                    ObscuredPrefs.SetBool("Pet4", true);
                    break;
            }
        }
    }
}
