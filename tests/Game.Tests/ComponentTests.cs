/*
 * Drives single game components through a running TestGame and checks what they do over scripted
 * time. Each test starts from `Menu`, which skips the tutorials and lets the scene run briefly.
 * The test then acts directly on scene objects, pools, the player or managers. It advances time
 * with `Run("wait …")` and asserts on object state, on the engine log and on `Engine.Errors`.
 * Timing bounds come from pairs of waits: an effect still on at one time and off a little later
 * places its switch-off between the two.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.Purchasing;
using Xunit;
using Object = UnityEngine.Object;

public class ComponentTests
{
    /// <summary>
    /// Builds a game with seed 1 and a setup callback that skips the tutorials, then runs two
    /// seconds so the scene and its managers exist before a test touches them.
    /// </summary>
    static TestGame Menu()
    {
        var game = new TestGame(1, g => TestGame.SkipTutorials());
        game.Run("wait 2");
        return game;
    }

    [Fact]
    public void AutoDeactiveSwitchesOffOrDestroysAndTheLaserHurtsThePlayerOnce()
    {
        // `using var` disposes the game when the test ends, also when an assert throws.
        using var game = Menu();
        Transform blood = PoolManager.instance.ActivateObject("Blood");
        // Blood is still active at 0.4 s and off by 0.6 s, so its auto-deactivation lands in that
        // window.
        game.Run("wait 0.4");
        Assert.True(blood.gameObject.activeSelf);
        game.Run("wait 0.2");
        Assert.False(blood.gameObject.activeSelf);

        Floor floor = TestGame.Game.currentTower.arrFloor[0];
        GameObject bolt = Object.Instantiate(floor.arrPref_Boss[2].GetComponent<Boss_T3>().obj_Skill2);
        game.Run("wait 0.6");
        // Compares with null through UnityEngine.Object's equality, which reports a destroyed
        // object as null, so this checks that the bolt destroyed itself within 0.6 s.
        Assert.True(bolt == null);

        GameObject laser = Object.Instantiate(floor.arrPref_Boss[1].GetComponent<Boss>().obj_Skill2, TestGame.Player.transform.position, Quaternion.identity);
        game.Run("wait 0.1");
        // The laser is spawned on the player. HP is checked after 0.1 s and again 1.5 s later
        // while the laser switches off, and is the same both times, so contact hurts only once.
        Assert.Equal(2f, TestGame.Player.currentHP);
        game.Run("wait 1.5");
        Assert.False(laser.activeSelf);
        Assert.Equal(2f, TestGame.Player.currentHP);
    }

    [Fact]
    public void TheGoSignBlinksWhileItShows()
    {
        using var game = Menu();
        GameObject go = UIManager.instance.obj_GO, arrow = TestGame.Find("GO_Arrow");
        UIManager.instance.obj_InGameUI.SetActive(true);
        go.SetActive(true);
        // The arrow shows at once and is off by 0.55 s. It is on again by 1.05 s. After the GO
        // sign is switched off and on, the arrow shows immediately again.
        Assert.True(arrow.activeSelf);
        game.Run("wait 0.55");
        Assert.False(arrow.activeSelf);
        game.Run("wait 0.5");
        Assert.True(arrow.activeSelf);
        game.Run("wait 0.5");
        go.SetActive(false);
        go.SetActive(true);
        Assert.True(arrow.activeSelf);
    }

    [Fact]
    public void SceneHelpersShowFpsAndPositionAndFollowTheirTargets()
    {
        using var game = Menu();
        // The FPS label must parse as an integer between 59 and 61. The log must contain a
        // formatted zero vector from the position helper.
        Assert.InRange(int.Parse(TestGame.Find<UnityEngine.UI.Text>("FPS").text), 59, 61);
        Assert.Contains("(0.0, 0.0, 0.0)", game.Log.ToString());

        Transform body = TestGame.Player.ts_Body;
        body.localPosition = new Vector3(0.2f, 0.1f, 0f);
        body.localScale = new Vector3(-1f, 1f, 1f);
        // After 0.1 s the shadow copies the body's local position and scale, including the
        // mirrored x scale of -1.
        game.Run("wait 0.1");
        Transform shadow = TestGame.Find("Shadow").transform;
        Assert.Equal(body.localPosition, shadow.localPosition);
        Assert.Equal(body.localScale, shadow.localScale);

        var sprites = new[] { new Sprite("t1"), new Sprite("t2"), new Sprite("t3") };
        SpriteRendererInitialize skin = Object.Instantiate(TestGame.Game.currentTower.arrFloor[0].arrPref_Named[0]).GetComponentInChildren<SpriteRendererInitialize>();
        skin.arrSprite = sprites;
        // With towerCount 2, Initialize is expected to pick the third sprite, index 2, from
        // arrSprite.
        TestGame.Game.towerCount = 2;
        skin.Initialize();
        Assert.Same(sprites[2], skin.GetComponent<SpriteRenderer>().sprite);
    }

    [Fact]
    public void AKilledMonstersRagdollFallsAndItsNextStartPutsItBack()
    {
        using var game = Menu();
        // Enters tower 0, floor 0 through the menu buttons, then waits for the monsters to spawn.
        game.Run("click button_Main_World", "click button_Tower0", "click button_Floor0", "wait 3.5");
        Monster monster = (Monster)TestGame.Game.currentFloor.arrMonster[0];
        RegdollParts part = monster.obj_RegDoll.GetComponentInChildren<RegdollParts>(true);
        monster.HitDamage(HIT.NORMAL, 100f);
        // The start pose is read after the killing hit, so it is the pose the ragdoll had when it
        // switched on. The pose after falling 0.5 s (gravity 1) must differ from it.
        Vector3 start = part.transform.localPosition;
        Assert.True(monster.obj_RegDoll.activeSelf);
        game.Run("wait 0.5");
        Assert.Equal(1f, part.rb.gravityScale);
        Assert.NotEqual(start, part.transform.localPosition);
        // Initialize must put the ragdoll part back at that pose, set gravity back to 0 and hide
        // the ragdoll.
        monster.Initialize();
        Assert.Equal(start, part.transform.localPosition);
        Assert.Equal(0f, part.rb.gravityScale);
        Assert.False(monster.obj_RegDoll.activeSelf);
    }

    [Fact]
    public void TheCameraShakesBackToRestMovesAndZooms()
    {
        using var game = Menu();
        CameraController camera = TestGame.Game.cameraController;
        camera.gameObject.SetActive(true);
        // The camera gets 0.1 s to settle before its rest position is read.
        game.Run("wait 0.1");
        Vector3 rest = camera.transform.position;
        // A 0.3 s shake displaces the camera at 0.1 s and has returned it exactly to rest by 0.6
        // s.
        camera.Shake(0.3f);
        game.Run("wait 0.1");
        Assert.NotEqual(rest, camera.transform.position);
        game.Run("wait 0.5");
        Assert.Equal(rest, camera.transform.position);

        camera.Move(new Vector3(3f, 4f, 0f));
        game.Run("wait 5.1");
        // Moving to (3, 4, 0) is expected to end at x 0 and y 4 after 5.1 s, with the camera's z
        // at -100.
        Assert.Equal(new Vector3(0f, 4f, -100f), camera.transform.position);
        // Resizing to 8 must reach exactly 8 within 1.1 s.
        camera.SetSize(8f, 0);
        game.Run("wait 1.1");
        Assert.Equal(8f, camera.cam.orthographicSize);
    }

    [Fact]
    public void AnimationEventsPlaySoundsAndSwitchTheirObjectOff()
    {
        using var game = Menu();
        Transform damage = PoolManager.instance.ActivateObject("DamageEffect");
        // The damage effect is still on at 0.9 s and off by 1.1 s.
        game.Run("wait 0.9");
        Assert.True(damage.gameObject.activeSelf);
        game.Run("wait 0.2");
        Assert.False(damage.gameObject.activeSelf);

        AnimationEvent events = damage.GetComponent<AnimationEvent>();
        AudioSource source = SoundManager.instance.source_Effect;
        // Playing the scream sets the pitch to 0.5, and a later clip resets it to 1. An unknown
        // name leaves the previously played clip in place.
        events.Play("sound_effect_ending_male_scream");
        Assert.Equal("sound_effect_ending_male_scream", source.clip.name);
        Assert.Equal(0.5f, source.pitch);
        events.Play("cha_hit");
        Assert.Equal(1f, source.pitch);
        events.Play("no_such_clip");
        Assert.Equal("cha_hit", source.clip.name);
    }

    [Fact]
    public void TheSwordsUpAndDownEffectsShowAtTheirOwnPlacesBesideThePlayer()
    {
        using var game = Menu();
        PlayerController player = TestGame.Player;
        // The effects are placed at known offsets before Start runs, so Start records those
        // offsets. They are then zeroed so the event methods must restore the y values themselves,
        // compared to 3 decimal places.
        player.ani_AttackEffectUp.transform.localPosition = new Vector3(0.8f, 0.9f, 0f);
        player.ani_AttackEffectDown.transform.localPosition = new Vector3(0.8f, 0.2f, 0f);
        PlayerAnimationController events = player.ts_Body.GetComponent<PlayerAnimationController>();
        events.SendMessage("Start"); // measures the offsets, as at the scene's start
        player.ani_AttackEffectUp.transform.localPosition = Vector3.zero;
        player.ani_AttackEffectDown.transform.localPosition = Vector3.zero;

        events.AttackEffect_Up();
        events.AttackEffect_Down();
        Assert.Equal(0.9f, player.ani_AttackEffectUp.transform.localPosition.y, 3);
        Assert.Equal(0.2f, player.ani_AttackEffectDown.transform.localPosition.y, 3);
    }

    [Fact]
    public void AHitFlashesTheChromaticAberration()
    {
        using var game = Menu();
        PostProcessingBehaviour main = TestGame.Player.PPController.PBehaviour_Main;
        // A one-point critical hit turns the main post-processing on with chromatic aberration
        // between 0.8 and 1 at 0.1 s. By 1.1 s it is off again with intensity 0.
        TestGame.Player.HitDamage(HIT.CRITICAL, 1f);
        game.Run("wait 0.1");
        Assert.True(main.enabled);
        Assert.InRange(main.profile.chromaticAberration.settings.intensity, 0.8f, 1f);
        game.Run("wait 1");
        Assert.False(main.enabled);
        Assert.Equal(0f, main.profile.chromaticAberration.settings.intensity);
    }

    [Fact]
    public void MaterialFactoryMakesOneNamedMaterialPerShaderAndDisposesThem()
    {
        using var game = Menu();
        // Registers the shader name with the test engine so the factory can find it. An
        // unregistered name must throw ArgumentException.
        Shader.Register("Hidden/Post FX/Bloom");
        var factory = new MaterialFactory();
        Material bloom = factory.Get("Hidden/Post FX/Bloom");
        // A second Get for the same shader returns the cached instance. The material is named
        // "PostFX - Bloom" and marked DontSave.
        Assert.Same(bloom, factory.Get("Hidden/Post FX/Bloom"));
        Assert.Equal("PostFX - Bloom", bloom.name);
        Assert.Equal(HideFlags.DontSave, bloom.hideFlags);
        Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Post FX/Nothing"));
        // Dispose destroys the cached materials, and the destruction shows after a frame. Get then
        // builds a new material instead of returning the destroyed one.
        factory.Dispose();
        game.Run("wait 0.1");
        Assert.True(bloom == null);
        Assert.NotSame(bloom, factory.Get("Hidden/Post FX/Bloom"));
    }

    [Fact]
    public void TheArrowKeysSpinTheWheelAndTheSpinDrivesTheClampedMotionAmount()
    {
        using var game = Menu();
        var wheel = new GameObject("Wheel");
        // The Rigidbody is added before the controller, so the controller finds its body when it
        // is created.
        wheel.AddComponent<Rigidbody>();
        ExampleWheelController controller = wheel.AddComponent<ExampleWheelController>();
        controller.acceleration = 10f;
        controller.motionVectorRenderer = wheel.AddComponent<SpriteRenderer>();
        // The property id is looked up once and used for every read of the motion amount.
        int amount = Shader.PropertyToID("_MotionAmount");
        Input.HoldKey(KeyCode.UpArrow, true);
        game.Run("wait 0.5");
        // After 0.5 s of Up the amount is near 0.05. By 3.5 s it is held at the upper clamp of
        // 0.25, and 7 s of Down drives it to the lower clamp of -0.25.
        Assert.InRange(controller.motionVectorRenderer.material.GetFloat(amount), 0.04f, 0.06f);
        game.Run("wait 3");
        Assert.Equal(0.25f, controller.motionVectorRenderer.material.GetFloat(amount));
        Input.HoldKey(KeyCode.UpArrow, false);
        Input.HoldKey(KeyCode.DownArrow, true);
        game.Run("wait 7");
        Input.HoldKey(KeyCode.DownArrow, false);
        Assert.Equal(-0.25f, controller.motionVectorRenderer.material.GetFloat(amount));
    }

    [Fact]
    public void TheSdkManagersStartTheirSdksAndReportEventsAndReceipts()
    {
        using var game = Menu();
        string log = game.Log.ToString();
        // Each SDK manager must have written its startup calls to the log once the menu is up.
        foreach (string line in new[] { "[Facebook] ActivateApp", "[AppsFlyer] init", "[AppsFlyer] setAppID", "[AppsFlyer] loadConversionData Startup", "[AppsFlyer] setCurrencyCode", "[AppsFlyer] setCustomerUserID", "[GoogleAnalytics] StartSession" })
            Assert.Contains(line, log);

        FaceBookManager.Instance.LogEvent("buy", 0.99);
        // A logged event carries its value and USD as its currency.
        Assert.Contains("[Facebook] LogAppEvent buy 0.99 {fb_currency=USD}", game.Log.ToString());

        var paid = new Percent.BoolEvent();
        bool complete = false;
        paid.AddListener(b => complete = b);
        // The next purchase is paid, so the listener should receive true within 0.1 s.
        StandInStore.PayNextPurchaseForTest();
        IapManager.Instance.buy("gold_skull_250", paid);
        game.Run("wait 0.1");
        Assert.True(complete);
        M_AppsFlyer.Instance.ValidateReceipt("gold_skull_250", "0.99", "gold");
        // Receipt validation logs a JSON body with an orderId and the product id. The run must
        // also leave no engine errors.
        Assert.Contains("[AppsFlyer] validateReceipt {\"orderId\"", game.Log.ToString());
        Assert.Contains("\"productId\":\"gold_skull_250\"", game.Log.ToString());
        Assert.Empty(Engine.Errors);
    }
}
