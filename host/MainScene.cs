// Scene 1 "Main" as the engine would load it: the managers, the tower with its floors, the
// player with its pets, the prefabs and catalogs the scripts are given, then the UI (MainUi.cs).
using SpriteToParticlesAsset;
using TMPro;
using UnityEngine;
using UnityEngine.PostProcessing;

public static class MainScene
{
    /// <summary>
    /// Clip i of SoundManager.arrClip is built from entry i. The list includes the names played in
    /// these files: ui_btn_click from MainUi.Click, and sound_effect_ending_male_scream from the
    /// ragdoll's clip event.
    /// </summary>
    static readonly string[] Sounds =
    {
        "bgm_T1", "bgm_T2", "bgm_T3", "bgm_boss", "boss_common_dead", "boss_common_explosion", "boss_common_finish",
        "boss_common_swing", "boss_T1_rattling1", "boss_T1_rattling2", "boss_T2_rattling1", "boss_T2_rattling2", "boss_T2_beamdown",
        "boss_T2_swing", "boss_T3_breath-finish", "boss_T3_dragonswing", "boss_T3_lightning_roar", "boss_T3_steb", "boss_T3_swing",
        "boss_T3_thunder", "cha_attack_hit_critical", "cha_dash", "cha_guard", "cha_hit", "cha_skill_active", "cha_skill_rush",
        "player_attack_hit1", "player_attack_hit2", "player_attack_hit3", "player_attack_miss1", "player_attack_miss2",
        "minion_common_dead", "named_archer_fire", "named_archer_hit", "named_common_dead", "named_giant_footstep",
        "named_priest_burf", "named_sturner_elplosion", "pet_evileye_lightning", "pet_shadow_shot", "skill_claw_bloodyclaw",
        "skill_claw_wildbeating", "skill_claw_wildbeating_l", "skill_earthcutting_s", "skill_earthcutting_l",
        "skill_shield_explosion", "skill_shield_summon", "skill_shield_unsummon", "skill_spear_flashoflight",
        "skill_spear_flashoflight_explosion", "skill_spear_thornshell", "skill_spirit_summon", "skill_spirit_unsummon",
        "skill_sword_summonsword", "tower_barrier", "ui_btn_click", "ui_inapp_buy", "ui_inventory_bighit", "ui_inventory_break",
        "ui_inventory_dice", "ui_inventory_dice_bighit", "ui_inventory_equip", "ui_inventory_upgrade", "ui_looting_laning",
        "ui_looting_start", "ui_popup_close", "ui_popup_open", "ui_result_conquest", "ui_result_death",
        "sound_effect_ending_male_scream",
    };

    /// <summary>
    /// LayerMask.NameToLayer returns -1 for a name that the project does not define.
    /// </summary>
    static int Layer(string name) { return LayerMask.NameToLayer(name); }

    public static void Create()
    {
        // The project's layer collision matrix: walls stop only the player, minions pass named
        // enemies and chests, named enemies and chests pass each other (the floor spawns them on
        // one spot), effects touch only enemies.
        int player = Layer("Player"), monster = Layer("Monster"), named = Layer("Named"), wall = Layer("Wall"), effect = Layer("Effect");
        Physics2D.IgnoreLayerCollision(monster, named);
        // Bosses and chests are also built on the Named layer, so they pass named enemies and each
        // other as well.
        Physics2D.IgnoreLayerCollision(named, named);
        // Monster, Named and Effect all ignore Wall, and the floor's barrier is also on Wall. Of
        // these layers, only the player is held by walls and the barrier.
        Physics2D.IgnoreLayerCollision(monster, wall);
        Physics2D.IgnoreLayerCollision(named, wall);
        Physics2D.IgnoreLayerCollision(effect, player);
        Physics2D.IgnoreLayerCollision(effect, wall);
        Physics2D.IgnoreLayerCollision(effect, effect);

        DataManager data = Build.Add<DataManager>("DataManager");
        GameManager gm = Build.Add<GameManager>("GameManager");
        gm.maxTowerCount = 3;

        InventoryManager inventory = Build.Add<InventoryManager>("InventoryManager");
        // The weapon skills read their damage arrays from DataManager, so DataManager is built
        // before the catalogs.
        Catalogs(inventory, data);

        SoundManager sound = Build.Add<SoundManager>("SoundManager");
        sound.source_Effect = sound.gameObject.AddComponent<AudioSource>();
        sound.source_BGM = sound.gameObject.AddComponent<AudioSource>();
        // One clip per entry of Sounds, in the same order.
        sound.arrClip = Build.Many(Sounds.Length, i => new AudioClip(Sounds[i]));

        PoolManager pool = Build.Add<PoolManager>("PoolManager");
        // Created before the pools are added, since Pool appends to its listPool.
        pool.poolData = ScriptableObject.CreateInstance<PoolData>();
        Pool("Monster", Monster<Monster>("Monster", 1.2f, 1), 170, pool);
        // Monster2 gives two skulls where Monster gives one; both move at 1.2.
        Pool("Monster2", Monster<Monster>("Monster2", 1.2f, 2), 40, pool);
        Pool("Chest", ChestPrefab(), 6, pool); // one for each floor that the tower holds
        Pool("Blood", Effect("Blood", 0.5f), 20, pool);
        Pool("DamageEffect", DamageEffect(), 30, pool);
        Pool("GoldSkull", Effect("GoldSkull", 0f), 30, pool);

        Tower tower = Build.Add<Tower>("Tower");
        tower.gameObject.AddComponent<ShowWorldPosition>();
        tower.obj_Blind = Build.Obj("obj_Blind", tower.transform, false);
        tower.obj_BlindWhite = Build.Obj("obj_BlindWhite", tower.transform, false);
        tower.obj_Tower3_Effect = Build.Obj("obj_Tower3_Effect", tower.transform, false);
        GameObject[] namedPrefabs =
        {
            Named<Named>("Named_Golem", 1f, 15f), Named<Named>("Named_Priest", 0.8f, 5f), Named<Named>("Named_Assassin", 2f, 5f),
            Named<Named_Archer>("Named_Archer", 1f, 5f), Named<Named_Sturner>("Named_Bomber", 1f, 5f),
        };
        // Only Boss_T2 gets the laser as its second skill. The chest numbers 100003 to 100005 fall
        // within the 100000 to 100009 range of MainUi's result chest icons.
        GameObject[] bossPrefabs = { Boss<Boss>("Boss_T1", 0, 100003, false), Boss<Boss>("Boss_T2", 1, 100004, true), Boss<Boss_T3>("Boss_T3", 2, 100005, false) };
        // Five floors used in turn, then the top: Tower.SetNextFloor moves the floor three below
        // the player's up to two above it.
        for (int i = 0; i < 6; i++)
        {
            // Index 5 becomes "Floor_Top"; the others are named Floor0 to Floor4.
            Floor floor = FloorObject(i, tower.transform, i == 5);
            floor.arrPref_Named = namedPrefabs;
            floor.arrPref_Boss = bossPrefabs;
        }
        gm.currentTower = tower;
        // GetComponentsInChildren lists components in hierarchy order, so [0] is Floor0, the first
        // floor built.
        gm.currentFloor = tower.GetComponentsInChildren<Floor>()[0];

        PlayerController playerController = Player();
        gm.playerController = playerController;
        gm.aiController = Build.Add<AIController>("AIController");
        Build.Body(gm.aiController.gameObject, RigidbodyType2D.Kinematic);
        gm.aiController.rb = gm.aiController.GetComponent<Rigidbody2D>();

        CameraController cameraController = Build.Add<CameraController>("CameraRig");
        // At z -100 the camera looks along +z, so the sprites at z 0 lie in front of it.
        cameraController.transform.position = new Vector3(0f, 0.5f, -100f);
        cameraController.cam = cameraController.gameObject.AddComponent<Camera>();
        // Camera.main finds the camera carrying the MainCamera tag.
        cameraController.gameObject.tag = "MainCamera";
        cameraController.cam_Boss = Build.Add<Camera>("cam_Boss", cameraController.transform);
        // Starts switched off. The world map's tower view is handed this camera, and closing that
        // view switches it off again.
        cameraController.cam_Boss.enabled = false;
        gm.cameraController = cameraController;

        PostProcessingController pp = Build.Add<PostProcessingController>("PostProcessing");
        pp.PBehaviour_Main = Build.Add<PostProcessingBehaviour>("PBehaviour_Main", pp.transform);
        pp.PBehaviour_Popup = Build.Add<PostProcessingBehaviour>("PBehaviour_Popup", pp.transform);
        pp.obj_DarkScreen = Build.Obj("obj_DarkScreen", pp.transform, false);
        // Set before MainUi is built, and MainUi is handed the same controller.
        playerController.PPController = pp;

        MainUi.Create(gm, playerController, pp);

        // Runs last, after every object of the scene exists.
        Build.FillAll();
    }

    static void Pool(string name, GameObject prefab, int count, PoolManager pool)
    {
        pool.poolData.listPool.Add(new Pool { name = name, obj = prefab, count = count });
    }

    // ---------------------------------------------------------------- catalogs

    static readonly ITEM_GRADE[] grades =
    {
        ITEM_GRADE.NORMAL, ITEM_GRADE.RARE, ITEM_GRADE.RARE, ITEM_GRADE.RARE, ITEM_GRADE.RARE, ITEM_GRADE.RARE, ITEM_GRADE.RARE,
        ITEM_GRADE.RARE, ITEM_GRADE.UNIQUE, ITEM_GRADE.UNIQUE, ITEM_GRADE.UNIQUE, ITEM_GRADE.HELL,
    };

    /// <summary>
    /// Item i of each list has grade grades[i]: 0 is NORMAL, 1 to 7 are RARE, 8 to 10 are UNIQUE
    /// and 11 is HELL. Only item 0 starts at level 1.
    /// </summary>
    static void Catalogs(InventoryManager inventory, DataManager data)
    {
        for (int i = 0; i < 12; i++)
        {
            inventory.listShieldDefaultData.Add(new Shield { num = i, name = "SHIELD_NAME_" + i, grade = grades[i], level = i == 0 ? 1 : 0 });
            inventory.listArmorDefaultData.Add(new Armor { num = i, name = "ARMOR_NAME_" + i, grade = grades[i], level = i == 0 ? 1 : 0 });
        }

        // The passives of shields 1 to 11 and armors 1 to 11, in the order of UI_Inventory's
        // percent tables.
        inventory.arrShieldPassiveSkillData = Build.Many(12, i => Build.Add<ShieldPassiveSkillData>("ShieldPassive" + i, inventory.transform));
        // Indexed by item number; a zero means the shield has no such passive. For example, shield
        // 11 gets push 3, critical 0.4 and 0.15 damage per attack, three passives in all.
        float[] chest = { 0, 0.5f, 0, 0, 0, 0, 0, 0, 0, 0.3f, 0, 0 }, critical = { 0, 0, 0.1f, 0, 0.1f, 0, 0.2f, 0, 0.1f, 0.1f, 0.1f, 0.4f };
        float[] perAttack = { 0, 0, 0, 0.03f, 0, 0, 0, 0.06f, 0, 0, 0.1f, 0.15f }, push = { 0, 0, 0, 0, 0, 1f, 0, 0, 2f, 0, 0, 3f };
        // Starts at 1, so item 0 gets no passive even though its data object exists.
        for (int i = 1; i < 12; i++)
        {
            ShieldPassiveSkillData d = inventory.arrShieldPassiveSkillData[i];
            // The checks run in this order, so a shield's keys in listPassive always read push,
            // chest bonus, critical, then damage per attack.
            if (push[i] > 0) Passive<ShieldSkill_Push>(d, "PASSIVE_PUSH_DAMAGE").pushDamageFactor = push[i];
            if (chest[i] > 0) Passive<ShieldSkill_SkullCollector>(d, "PASSIVE_CHEST_BONUS").skullBonus = chest[i];
            if (critical[i] > 0) Passive<ShieldSkill_Critical>(d, "PASSIVE_CRITICAL").critical = critical[i];
            if (perAttack[i] > 0) Passive<ShieldSkill_AddDamagePerAttack>(d, "PASSIVE_DAMAGE_PER_ATTACK").addMaxDamage = perAttack[i];
        }
        inventory.arrArmorPassiveSkillData = Build.Many(12, i => Build.Add<ArmorPassiveSkillData>("ArmorPassive" + i, inventory.transform));
        float[] power = { 0, 0.1f, 0.1f, 0.1f, 0.15f, 0.25f, 0.25f, 0.25f, 0.5f, 0.5f, 0.5f, 1f };
        string[] powerKeys = { "PASSIVE_SWORD_POWER", "PASSIVE_SPEAR_POWER", "PASSIVE_CLAW_POWER", "PASSIVE_ALL_POWER" };
        ArmorSkill_PowerUp.NEED_TYPE[] needs = { ArmorSkill_PowerUp.NEED_TYPE.SWORD, ArmorSkill_PowerUp.NEED_TYPE.SPEAR, ArmorSkill_PowerUp.NEED_TYPE.CLAW, ArmorSkill_PowerUp.NEED_TYPE.ALL };
        for (int i = 1; i < 12; i++)
        {
            // Cycles sword, spear, claw by (i - 1) % 3, with 4 and 11 taking the all-weapon power.
            // For example: 1 sword, 2 spear, 3 claw, 4 all, 5 spear, 7 sword, 11 all.
            int kind = i == 4 || i == 11 ? 3 : (i - 1) % 3;
            ArmorSkill_PowerUp p = Passive<ArmorSkill_PowerUp>(inventory.arrArmorPassiveSkillData[i], powerKeys[kind]);
            p.powerUpFactor = power[i];
            p.needType = needs[kind];
            // Armors 8 to 11, the UNIQUE and HELL ones, also get a health passive, which is given
            // no factor here.
            if (i >= 8) Passive<ArmorSkill_HealthUp>(inventory.arrArmorPassiveSkillData[i], "PASSIVE_HEALTH_UP");
        }

        // The weapon skills: the buff (spirit) and two actives per weapon type, and three epic skills.
        GameObject spirit = SkillPrefabs.Incarnation();
        // One spirit prefab serves all three buff skills and EPIC_SKILL_1.
        inventory.arrSwordSkillData = new SkillData[]
        {
            Skill("SKILL_SPIRIT", spirit, data.WEAPON_SKILL_BUFF_SWORD_DAMAGE, 1f, 0f, 1f),
            Skill("SKILL_EARTH_CUTTING", SkillPrefabs.SwordEffect(), data.WEAPON_SKILL_ACTIVE1_SWORD_DAMAGE, 1.5f, 1f, 1f),
            Skill("SKILL_SUMMON_SWORD", SkillPrefabs.SwordSkill2(), data.WEAPON_SKILL_ACTIVE2_SWORD_DAMAGE, 1.5f, 1.5f, 2f),
        };
        inventory.arrSpearSkillData = new SkillData[]
        {
            Skill("SKILL_SPIRIT", spirit, data.WEAPON_SKILL_BUFF_SPEAR_DAMAGE, 1f, 0f, 1f),
            Skill("SKILL_THORN_HELL", SkillPrefabs.SpearSkill1(), data.WEAPON_SKILL_ACTIVE1_SPEAR_DAMAGE, 1f, 10f, 3f),
            Skill("SKILL_FLASH_OF_LIGHT", SkillPrefabs.Delayed<SpearSkill2>("SpearSkill2"), data.WEAPON_SKILL_ACTIVE2_SPEAR_DAMAGE, 1.2f, 1f, 3f),
        };
        inventory.arrClawSkillData = new SkillData[]
        {
            Skill("SKILL_SPIRIT", spirit, data.WEAPON_SKILL_BUFF_CLAW_DAMAGE, 1f, 0f, 1f),
            Skill("SKILL_BIGBANG_PUNCH", SkillPrefabs.Delayed<ClawSkill1>("ClawSkill1"), data.WEAPON_SKILL_ACTIVE1_CLAW_DAMAGE, 1.5f, 1f, 2f),
            Skill("SKILL_WILD_BEATING", SkillPrefabs.Delayed<ClawSkill2>("ClawSkill2"), data.WEAPON_SKILL_ACTIVE2_CLAW_DAMAGE, 2f, 2f, 2f),
        };
        // This one array is shared by the three epic skills, so changing an entry changes all
        // three.
        float[] epicDamage = { 5f, 10f, 20f };
        inventory.arrEpicSkillData = new SkillData[]
        {
            Skill("EPIC_SKILL_1", spirit, epicDamage, 1f, 0f, 1f),
            Skill("EPIC_SKILL_2", SkillPrefabs.EpicSkill2(), epicDamage, 1.5f, 1f, 3f),
            Skill("EPIC_SKILL_3", SkillPrefabs.EpicSkill3(), epicDamage, 1.5f, 1f, 1f),
        };
    }

    /// <summary>
    /// The key and its component are added in the same call, so listPassive follows the order in
    /// which the components are added.
    /// </summary>
    static T Passive<T>(PassiveSkillData data, string key) where T : ShieldAndArmorSkill
    {
        data.listPassive.Add(key);
        return data.gameObject.AddComponent<T>();
    }

    static SkillData Skill(string name, GameObject prefab, float[] damage, float pauseTime, float destroyTime, float range)
    {
        EffectSkillData skill = ScriptableObject.CreateInstance<EffectSkillData>();
        skill.name = name;
        skill.pref_Effect = prefab;
        skill.arrDamageFactor = damage;
        skill.pauseTime = pauseTime;
        skill.destroyTime = destroyTime;
        skill.range = range;
        return skill;
    }

    // ---------------------------------------------------------------- tower

    static Floor FloorObject(int num, Transform tower, bool isTop)
    {
        // The top floor is named "Floor_Top" whatever its num.
        Floor floor = Build.Add<Floor>(isTop ? "Floor_Top" : "Floor" + num, tower);
        floor.isTop = isTop;
        floor.monsterInterval = 0.7f;
        floor.barrierMoveTime = 3f;
        // The left wall sits at -3.4 and the right wall at 3.3 from the floor's origin.
        floor.col_Wall = Wall("col_Wall", floor.transform, -3.4f, "Wall");
        floor.col_RightWall = Wall("col_RightWall", floor.transform, 3.3f, "RightWall");
        floor.ts_Wall = Build.Obj("ts_Wall", floor.transform).transform;
        floor.ts_Pillar = Build.Obj("ts_Pillar", floor.transform).transform;
        GameObject barrier = Build.Obj("ts_Barrier", floor.transform);
        barrier.tag = "Barrier";
        // On the Wall layer, the barrier stops the player but lets monsters, named enemies and
        // effects through, since those layers ignore Wall.
        barrier.layer = Layer("Wall");
        Build.Box(barrier, 0.3f, 3f, true).offset = new Vector2(0f, 1f);
        floor.ts_Barrier = barrier.transform;
        floor.sr_Barrier = barrier.AddComponent<SpriteRenderer>();
        floor.ts_BossParent = Build.Obj("ts_BossParent", floor.transform).transform;
        // Bosses stand 2 to the right of the floor's origin.
        floor.ts_BossParent.localPosition = new Vector3(2f, 0f, 0f);
        floor.arrObj_Ext = Build.Many(3, i => Build.Obj("obj_Ext" + i, floor.transform, false));
        floor.arrSR_Cloud = new SpriteRenderer[2];
        return floor;
    }

    static BoxCollider2D Wall(string name, Transform floor, float x, string tag)
    {
        GameObject go = Build.Obj(name, floor);
        go.transform.localPosition = new Vector3(x, 0f, 0f);
        go.tag = tag;
        go.layer = Layer("Wall");
        // A thick wall whose inner face is 0.1 from x, so a fast body cannot pass it in one step.
        BoxCollider2D box = Build.Box(go, 1f, 3f);
        // Left wall: centre -3.8, box from -4.3 to -3.3. Right wall: centre 3.7, box from 3.2 to
        // 4.2.
        box.offset = new Vector2(x < 0f ? -0.4f : 0.4f, 1f);
        box.enabled = false;
        return box;
    }

    // ---------------------------------------------------------------- player and pets

    static PlayerController Player()
    {
        GameObject go = Build.Obj("Player");
        go.tag = "Player";
        go.layer = Layer("Player");
        // The pets start first, so the heart pet's bonus is in before the player fills its hearts.
        Pet[] pets = Build.Many(5, i => Pet(i, go.transform));
        PlayerController p = go.AddComponent<PlayerController>();
        p.arrPet = pets;
        p.rb = Build.Body(go);
        Build.Box(go, 0.5f, 1f).offset = new Vector2(0f, 0.5f);
        p.hp = 3;
        p.moveSpeed = 10f;
        p.dashDistance = 2.5f;
        p.dashMoveTime = 0.3f;
        // Three gages, one for each of MainUi's three skill buttons.
        p.arrSkillMaxGage = new float[3];
        p.arrSkillCurrentGage = new float[3];

        // Child 0 is the body, whose animator's clip events carry the attacks.
        GameObject body = Build.Obj("ts_Body", go.transform);
        p.ts_Body = body.transform;
        p.animator = body.AddComponent<Animator>();
        body.AddComponent<PlayerAnimationController>().controller = p;
        // Both events fire 0.1 into the 0.3 clip, so the hit and its effect come together.
        p.animator.AddClip("Attack", 0.3f).Event(0.1f, "Attack").Event(0.1f, "AttackEffect_Up");
        p.animator.AddClip("Attack_Spear", 0.3f).Event(0.1f, "Attack").Event(0.1f, "SpearAttack1");
        p.animator.AddClip("Attack_Claw", 0.3f).Event(0.1f, "Attack").Event(0.1f, "ClawAttack");
        foreach (string clip in new[] { "Dash", "Idle", "Hit", "Death", "Guard", "GuardHit", "Return", "Gaurd2", "DashSkill", "ClawSkill2", "Move" })
            p.animator.AddClip(clip, 0.3f);
        p.hitPoint = Build.Obj("hitPoint", body.transform).transform;
        p.hitPoint.localPosition = new Vector3(0.5f, 0.5f, 0f);
        p.ani_StabEffect = Build.Add<Animator>("ani_StabEffect", go.transform);
        p.ani_AttackEffectDown = Build.Add<Animator>("ani_AttackEffectDown", go.transform);
        p.ani_AttackEffectUp = Build.Add<Animator>("ani_AttackEffectUp", go.transform);
        p.ani_SpearAttack1 = Build.Add<Animator>("ani_SpearAttack1", go.transform);
        p.ani_SpearAttack2 = Build.Add<Animator>("ani_SpearAttack2", go.transform);
        p.ani_ClawAttack = Build.Add<Animator>("ani_ClawAttack", go.transform);
        p.arrAnimator_StateHit = new[] { Build.Add<Animator>("ani_StateHit", go.transform) };
        p.arrAnimator_StateHit[0].gameObject.AddComponent<TextMeshPro>();

        p.ts_Shield = Build.Obj("ts_Shield", go.transform, false).transform;
        // The skill shield is a solid body on the effect layer: it holds the enemies, not the player.
        p.ts_Shield.gameObject.layer = Layer("Effect");
        // The Effect layer ignores Player, Wall and Effect, so this body collides only with
        // Monster and Named.
        Build.Body(p.ts_Shield.gameObject, RigidbodyType2D.Kinematic);
        Build.Box(p.ts_Shield.gameObject, 0.4f, 1f).offset = new Vector2(0f, 0.5f);
        Animator shield = p.ts_Shield.gameObject.AddComponent<Animator>();
        shield.AddClip("Out1", 0.7f);
        shield.AddClip("Out2", 0.7f);
        p.ts_Guard_Effect = Build.Obj("ts_Guard_Effect", go.transform, false).transform;
        p.ts_Guard_Effect.gameObject.AddComponent<AutoDeactive>().activeTime = 0.3f;
        p.obj_Regdoll = Build.Obj("obj_Regdoll", go.transform, false);
        // The "Death" trigger's body is switched off in the same frame, so the ragdoll that replaces
        // it carries the death clip, whose event screams.
        p.obj_Regdoll.AddComponent<AnimationEvent>();
        p.obj_Regdoll.AddComponent<Animator>().AddClip("Entry", 1f).Event(0f, "Play", "sound_effect_ending_male_scream");
        // Ragdoll adds the SpriteRenderer to the body that shadow.target reads below, so it has to
        // run first.
        p.arrRg2D = Ragdoll(p.obj_Regdoll.transform, body.transform);
        p.ps_WeaponAura = Aura("ps_WeaponAura", go.transform);
        ShadowParts shadow = Build.Add<ShadowParts>("Shadow", go.transform);
        shadow.spriteRenderer = shadow.gameObject.AddComponent<SpriteRenderer>();
        shadow.target = body.GetComponent<SpriteRenderer>();
        shadow.ts_Target = body.transform;

        return p;
    }

    public static ParticleSystem Aura(string name, Transform parent)
    {
        ParticleSystem ps = Build.Add<ParticleSystem>(name, parent);
        ps.gameObject.AddComponent<SpriteToParticles>();
        return ps;
    }

    static Pet Pet(int num, Transform player)
    {
        Pet pet = Build.Add<Pet>("Pet" + num);
        pet.num = num;
        // Pets line up to the left of the player: pet 0 at x -0.8, pet 4 at x -2.4.
        pet.transform.position = new Vector3(-0.8f - 0.4f * num, 1f, 0f);
        pet.ts_Target = player;
        pet.animator = pet.gameObject.AddComponent<Animator>();
        pet.animator.AddClip("Attack", 0.5f);
        // Only pet 4 gets three lightning objects; the other pets get none.
        pet.arrObj_MultiAttackEffect = Build.Many(num == 4 ? 3 : 0, i =>
        {
            GameObject bolt = Build.Obj("Lightning" + i, pet.transform, false);
            bolt.AddComponent<AutoDeactive>().activeTime = 0.5f;
            return bolt;
        });
        return pet;
    }

    /// <summary> Two ragdoll parts that copy the body's sprites when they show. </summary>
    static Rigidbody2D[] Ragdoll(Transform parent, Transform body)
    {
        // One renderer is added per call, and every shown caller passes a different body.
        SpriteRenderer target = body.gameObject.AddComponent<SpriteRenderer>();
        return Build.Many(2, i =>
        {
            GameObject part = Build.Obj("Part" + i, parent);
            RegdollParts regdoll = part.AddComponent<RegdollParts>();
            regdoll.sr = part.AddComponent<SpriteRenderer>();
            regdoll.sr_Target = target;
            regdoll.rb = part.GetComponent<Rigidbody2D>();
            return regdoll.rb;
        });
    }

    // ---------------------------------------------------------------- enemy prefabs

    static GameObject Character<T>(string name, string tag, string layer, RigidbodyType2D bodyType, out T c) where T : CharacterController
    {
        GameObject go = Build.Prefab(name);
        go.tag = tag;
        go.layer = Layer(layer);
        c = go.AddComponent<T>();
        c.rb = Build.Body(go, bodyType);
        // Enemies come to rest unless something drives them (a velocity left over from a pause
        // dies away).
        c.rb.drag = 2f;
        return go;
    }

    static GameObject Monster<T>(string name, float speed, int skulls) where T : Monster
    {
        // Minions are 0.5 wide; named enemies are 0.6.
        GameObject go = Character(name, "Monster", "Monster", RigidbodyType2D.Dynamic, out T m);
        MonsterParts(go, m, speed, 0.5f);
        m.skullCount = skulls;
        m.hit = HIT.NORMAL;
        return go;
    }

    static void MonsterParts(GameObject go, Monster m, float speed, float width)
    {
        Build.Box(go, width, 1f).offset = new Vector2(0f, 0.5f);
        m.moveSpeed = speed;
        m.animator = go.AddComponent<Animator>();
        foreach (string clip in new[] { "Idle", "Move", "Skill", "Shoot", "Attack" })
            m.animator.AddClip(clip, 0.5f);
        Transform body = Build.Obj("Body", go.transform).transform;
        Build.Set(m, "sr_Leg", new SpriteRenderer[2]);
        m.obj_RegDoll = Build.Obj("RegDoll", go.transform, false);
        m.arrRg2D = Ragdoll(m.obj_RegDoll.transform, body);
    }

    static GameObject Named<T>(string name, float speed, float hpFactor) where T : Monster
    {
        GameObject go = Character(name, "Named", "Named", RigidbodyType2D.Dynamic, out T m);
        MonsterParts(go, m, speed, 0.6f);
        m.hpFactor = hpFactor;
        // Every named enemy gives five skulls, whatever its type.
        m.skullCount = 5;
        // The two checks are independent, so a type that is both Named and Named_Sturner gets both
        // sets of children.
        if (m is Named n)
        {
            n.obj_SkillEffect = Build.Obj("obj_SkillEffect", go.transform, false);
            n.obj_SkillBuffIcon = Build.Many(3, i => Build.Obj("BuffIcon" + i, go.transform, false));
            foreach (GameObject icon in n.obj_SkillBuffIcon)
                Build.Add<SpriteRenderer>("Icon", icon.transform);
            Build.Add<SpriteRendererInitialize>("TowerSkin", go.transform);
        }
        if (m is Named_Sturner s)
        {
            s.obj_Bomb_Effect = Build.Obj("obj_Bomb_Effect", go.transform, false);
            s.obj_Bomb_Effect.AddComponent<AutoDeactive>().activeTime = 0.5f;
        }
        return go;
    }

    static GameObject Boss<T>(string name, int bossNum, int chestNum, bool laser) where T : Boss_T3
    {
        // Tagged Boss but placed on the Named layer, so it collides the way a named enemy does.
        GameObject go = Character(name, "Boss", "Named", RigidbodyType2D.Kinematic, out T b);
        Build.Box(go, 1f, 2f).offset = new Vector2(0f, 1f);
        b.bossNum = bossNum;
        b.chestNum = chestNum;
        GameObject body = Build.Obj("Body", go.transform);
        b.animator = body.AddComponent<Animator>();
        foreach (string clip in new[] { "Attack", "Breath", "Finish", "Idle" })
            b.animator.AddClip(clip, 1f);
        GameObject rider = Build.Obj("Rider", go.transform);
        b.ani_Dwarf = rider.AddComponent<Animator>();
        // The rider's clip events reach the boss through this controller.
        rider.AddComponent<PlayerAnimationController>().controller = b;
        // Both events fire 0.9 into the 1.5 clip.
        b.ani_Dwarf.AddClip("Attack", 1.5f).Event(0.9f, "PlaySoundBossSwing").Event(0.9f, "Attack");
        b.ani_Dwarf.AddClip("Attack2", 1.5f).Event(0.9f, "PlaySoundT3BossSteb").Event(0.9f, "Attack");
        b.ani_Dwarf.AddClip("Finish", 1f);
        b.obj_RegDoll = Build.Obj("RegDoll", go.transform, false);
        b.arrRg2D = Ragdoll(b.obj_RegDoll.transform, body.transform);
        b.arrObj_Warning = Build.Many(3, i => Build.Obj("Warning" + i, go.transform, false));
        // Warning 2 stays at the boss's origin.
        b.arrObj_Warning[0].transform.localPosition = new Vector3(-1.5f, 0f, 0f);
        b.arrObj_Warning[1].transform.localPosition = new Vector3(-4f, 0f, 0f);
        b.obj_Skill2 = laser ? SkillPrefabs.Laser() : SkillPrefabs.Bolt("Lightning");
        b.obj_EyeRedLine = Build.Obj("obj_EyeRedLine", go.transform, false);
        b.ts_Box = Build.Obj("ts_Box", go.transform, false).transform;
        return go;
    }

    static GameObject ChestPrefab()
    {
        GameObject go = Character("Chest", "Chest", "Named", RigidbodyType2D.Kinematic, out Chest c);
        Build.Box(go, 0.6f, 0.6f).offset = new Vector2(0f, 0.3f);
        Build.Add<SpriteRenderer>("Body", go.transform);
        return go;
    }

    static GameObject Effect(string name, float activeTime)
    {
        GameObject go = Build.Prefab(name);
        go.AddComponent<SpriteRenderer>();
        // A zero time adds no AutoDeactive, so GoldSkull stays active until something else
        // switches it off.
        if (activeTime > 0f) go.AddComponent<AutoDeactive>().activeTime = activeTime;
        return go;
    }

    /// <summary> A damage number that its animation switches off after a second. </summary>
    static GameObject DamageEffect()
    {
        GameObject go = Build.Prefab("DamageEffect");
        go.AddComponent<AnimationEvent>();
        // The event sits at the very end of the one-second clip.
        go.AddComponent<Animator>().AddClip("Entry", 1f).Event(1f, "Deactive");
        Build.Add<TextMeshPro>("Text", go.transform);
        return go;
    }
}
