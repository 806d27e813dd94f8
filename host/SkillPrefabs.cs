// The skill effect prefabs that the skill data and the bosses instantiate (blank art).
using SpriteToParticlesAsset;
using UnityEngine;

public static class SkillPrefabs
{
    /// <summary>
    /// Looked up on each read; Unity's NameToLayer gives -1 when no layer is named "Effect".
    /// </summary>
    static int EffectLayer { get { return LayerMask.NameToLayer("Effect"); } }

    public static GameObject Incarnation()
    {
        GameObject go = Build.Prefab("Incarnation");
        Incarnation spirit = go.AddComponent<Incarnation>();
        // Three attack clips of 0.3 seconds each, in WEAPON_TYPE order: sword, spear, claw.
        spirit.animator = go.AddComponent<Animator>();
        foreach (string clip in new[] { "Attack_Sword", "Attack_Spear", "Attack_Claw" })
            spirit.animator.AddClip(clip, 0.3f);
        spirit.arrObj_SpawnEffect = new[] { Build.Obj("SpawnEffect", go.transform) };
        spirit.explodes = new[] { Build.Add<EffectorExplode>("Explode", go.transform) };
        spirit.ps_Weapon = Build.Add<ParticleSystem>("ps_Weapon", go.transform);
        // Three colours, the same count as the attack clips.
        spirit.arrColor_Weapon = new[] { Color.white, Color.green, Color.red };
        return go;
    }

    /// <summary> Earth cutting: a wave that hurts what it touches; more bubbles send two more. </summary>
    public static GameObject SwordEffect()
    {
        // All three waves come from Wave, so they share its layer, kinematic body, offset box and
        // "End" clip; the first wave's component holds the other two.
        GameObject go = Wave("SwordEffect");
        SwordEffect wave = go.GetComponent<SwordEffect>();
        wave.obj_2nd = Wave("SwordEffect2");
        wave.obj_3rd = Wave("SwordEffect3");
        return go;
    }

    static GameObject Wave(string name)
    {
        GameObject go = Build.Prefab(name);
        go.layer = EffectLayer;
        SwordEffect wave = go.AddComponent<SwordEffect>();
        Build.Body(go, RigidbodyType2D.Kinematic);
        // The offset lifts the box 0.5 up, above the object's origin.
        Build.Box(go, 0.6f, 2f, true).offset = new Vector2(0f, 0.5f);
        wave.ani = go.AddComponent<Animator>();
        wave.ani.AddClip("End", 0.4f);
        return go;
    }

    /// <summary> The king sword: its animation's "Hit" event strikes everything in range. </summary>
    public static GameObject SwordSkill2()
    {
        GameObject go = Build.Prefab("SwordSkill2");
        go.AddComponent<SwordSkill2>();
        // "Hit" fires 0.4 seconds into the 1-second "Entry" clip.
        go.AddComponent<Animator>().AddClip("Entry", 1f).Event(0.4f, "Hit");
        return go;
    }

    public static GameObject SpearSkill1()
    {
        GameObject go = Build.Prefab("SpearSkill1");
        SpearSkill1 thorns = go.AddComponent<SpearSkill1>();
        // Three thorn children, each given a 0.15-second "Reverse" clip below.
        thorns.arrObjChild = Build.Many(3, i => Build.Obj("Thorn" + i, go.transform));
        foreach (GameObject thorn in thorns.arrObjChild)
            thorn.AddComponent<Animator>().AddClip("Reverse", 0.15f);
        return go;
    }

    public static GameObject Delayed<T>(string name) where T : SkillEffectPrefab
    {
        GameObject go = Build.Prefab(name);
        T skill = go.AddComponent<T>();
        // Sets the public field "delay" by reflection, so T must declare one; GetField otherwise
        // gives null and SetValue throws.
        typeof(T).GetField("delay").SetValue(skill, 0.2f);
        return go;
    }

    public static GameObject EpicSkill2()
    {
        GameObject go = Delayed<EpicSkill2>("EpicSkill2");
        // Delayed already added this component, so it is fetched rather than added again.
        EpicSkill2 beam = go.GetComponent<EpicSkill2>();
        beam.pref_Start = Build.Prefab("BeamStart");
        beam.pref_End = Build.Prefab("BeamEnd");
        beam.pref_Beam = Build.Prefab("Beam");
        // Only the beam body gets a LineRenderer.
        beam.pref_Beam.AddComponent<LineRenderer>();
        return go;
    }

    public static GameObject EpicSkill3()
    {
        GameObject go = Delayed<EpicSkill3>("EpicSkill3");
        // Each thunder uses a Bolt, set to auto-destroy with a 0.5-second active time.
        go.GetComponent<EpicSkill3>().pref_Thunder = Bolt("Thunder");
        return go;
    }

    /// <summary> A lightning bolt that removes itself. </summary>
    public static GameObject Bolt(string name)
    {
        GameObject go = Build.Prefab(name);
        AutoDeactive auto = go.AddComponent<AutoDeactive>();
        auto.isAutoDestroy = true;
        auto.activeTime = 0.5f;
        return go;
    }

    /// <summary> The tower 2 boss's laser: it hurts the player under it once, then fades. </summary>
    public static GameObject Laser()
    {
        GameObject go = Build.Prefab("Laser");
        // Unlike Bolt, isAutoDestroy is not set here.
        AutoDeactive auto = go.AddComponent<AutoDeactive>();
        auto.activeTime = 0.5f;
        auto.lr_Lazer = go.AddComponent<LineRenderer>();
        // The line renderer and an end-point child go into AutoDeactive's fields.
        auto.ts_LazerEnd = Build.Obj("LazerEnd", go.transform).transform;
        return go;
    }
}
