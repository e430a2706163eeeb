/*
 * xUnit tests that start the game through the shared Play helpers, enter a scene ("Death match" or
 * "Tutorial"), drive it with the Host clock and the fake Input, and then read the state of the
 * components under test. Each test calls Start() before anything else, because EnterMatch, the
 * singletons (User.ins, PoolManager.ins, JLineManager.ins, AniManager.ins) and
 * Object.FindObjectOfType only see the scene after that. Host.RunUntil returns false when its
 * condition does not come true within the given seconds, so wrapping it in Assert.True turns a
 * timeout into a failure. Tests also write shared state such as the prefabs' saved data,
 * PlayerPrefs and the Input axes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// The effect and helper components of Effects.cs, each doing its job in the running scenes:
// the title, the death match (the match, its stage and the pawn) and the tutorial stage.
public class EffectTests
{
    /// <summary>
    /// Zeroes the height so that directions are compared in the horizontal plane only.
    /// </summary>
    static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

    // ---- the title ----
    [Fact]
    public void TheTitleRingIsJLine1sClosedCircleOfTenSegmentsAndJAniSimpleTurnsIt()
    {
        Start();
        var ring = Object.FindObjectOfType<JLine1>().lr;
        Assert.Equal(12, ring.positionCount);
        // Every point lies on a circle of radius 270, checked to two decimals.
        for (int i = 0; i < 12; i++) Assert.Equal(270f, ring.GetPosition(i).magnitude, 2);
        // Neighbouring points are 36° apart, so ten steps make the full 360° and index 10 lands
        // back on index 0, which the next line checks.
        Assert.Equal(36f, Vector3.Angle(ring.GetPosition(0), ring.GetPosition(1)), 1);
        Assert.True(Vector3.Distance(ring.GetPosition(0), ring.GetPosition(10)) < 0.01f);
        float z = ring.transform.eulerAngles.z;
        Host.RunSeconds(1);
        // DeltaAngle keeps the wrap at 360° out of the difference, so one second of turning should
        // come to about -30°.
        Assert.InRange(Mathf.DeltaAngle(z, ring.transform.eulerAngles.z), -31f, -29f);
    }

    [Fact]
    public void GameUtilitysButtonsMergeTheItemPrefabsIntoThePawnReplaceTheSavedPawnAndDeleteTheSaves()
    {
        Start();
        var util = Object.FindObjectOfType<GameUtility>();
        var pawnS = Example.HumanPrefab.Prefab.s;
        var old = pawnS.thingSs[0];
        old.lv = 3;
        Example.HumanPrefab.Hand.s.stats[0].c = 12;       // the item prefab was edited
        // UpdateThings is not public, so it is reached by reflection and invoked with null because
        // it takes no arguments.
        typeof(GameUtility).GetMethod("UpdateThings", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(util, null);
        var merged = Assert.Single(pawnS.thingSs);
        Assert.NotSame(old, merged);
        // The merged entry is a new object but keeps the saved level 3, slot 0 and button index 0,
        // while the prefab's own button index stays at -1.
        Assert.Equal((3, 0, 0), (merged.lv, merged.uiSlotIdx, (int)merged.datas.Get(ActorData.Type.BtnIdx).val));
        // The stat comes from the edited prefab (12), not from the saved pawn.
        Assert.Equal(12f, merged.stats[0].c);
        Assert.Equal(-1, (int)Example.HumanPrefab.Hand.s.datas.Get(ActorData.Type.BtnIdx).val);

        util.ReplacePawnS0OfUser();
        Assert.NotSame(pawnS, User.ins.s.pawnSs[0]);
        Assert.Equal(3, User.ins.s.pawnSs[0].thingSs[0].lv);
        // The key only needs to exist after the replace; its value is not read.
        Assert.True(PlayerPrefs.HasKey("csd"));
        util.DeleteAllSaves();
        Assert.False(PlayerPrefs.HasKey("csd"));
    }

    // ---- the death match: the match scene, its stage and the pawn ----
    [Fact]
    public void JLineManagersMaterialGoesOnTheCodeDrawnCircleAndTriangleWithAllTheirPoints()
    {
        Start();
        var pawn = EnterMatch("Death match");
        var circle = new JLine_circle(0.05f, Color.red, pawn.transform, 24, 2f);
        Assert.Same(JLineManager.ins.mat_line, circle.lr.material);
        Assert.Same(pawn.transform, circle.tr.parent);
        // A circle of 24 segments gives 26 points here, each at the radius of 2 to three decimals.
        Assert.Equal(26, circle.lr.positionCount);
        for (int i = 0; i < 26; i++) Assert.Equal(2f, circle.lr.GetPosition(i).magnitude, 3);
        var tri = new JLine_triangle(0.05f, Color.red, pawn.transform, 1f);
        // The triangle has five points: index 3 is (0, 1, 0) for a size of 1, and index 4 repeats
        // index 1.
        Assert.Equal(5, tri.lr.positionCount);
        Assert.Equal(new Vector3(0, 1, 0), tri.lr.GetPosition(3));
        Assert.Equal(tri.lr.GetPosition(1), tri.lr.GetPosition(4));
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void AniManagerHashesItsStatesAndTheDashJumpAndLandingStatesSetTheirAnimatorParameters()
    {
        Start();
        var pawn = EnterMatch("Death match");
        Assert.Equal(Animator.StringToHash("Humanoid_Roll"), AniManager.ins.states["Humanoid_Roll"]);
        Do(Example.Player.Click("Dash"));
        // The dash sets movedByRMotion on the same frame as the click, and it must clear again
        // within half a second.
        Assert.True(pawn.anim.GetBool(AnimParam.movedByRMotion));
        Assert.True(Host.RunUntil(() => !pawn.anim.GetBool(AnimParam.movedByRMotion), 0.5f));
        Assert.True(pawn.anim.IsInState("Dash"));

        Input.SetKey(KeyCode.Space, true);
        Host.Step();
        Input.SetKey(KeyCode.Space, false);
        Assert.True(pawn.anim.IsInState("Jump"));
        float t = pawn.anim.GetFloat(AnimParam.tJump);
        // Right after the jump tJump starts between 0.3 and 0.5 and then falls by more than 0.1
        // within 0.2 s.
        Assert.InRange(t, 0.3f, 0.5f);
        Host.RunSeconds(0.2f);
        Assert.True(pawn.anim.GetFloat(AnimParam.tJump) < t - 0.1f);
        Assert.True(Host.RunUntil(() => pawn.anim.IsInState("JumpIdleLand"), 3));
        Assert.False(pawn.anim.GetBool(AnimParam.movedByRMotion));
    }

    [Fact]
    public void TheLodMeshesVisibilityCheckersTellTheBodyItIsVisibleWhileACameraSeesAnyMesh()
    {
        Start();
        var pawn = EnterMatch("Death match");
        var lod = pawn.body.GetComponent<VisibilityCheck_lod>();
        var meshes = pawn.body.GetComponentsInChildren<SkinnedMeshRenderer>();
        // With every scene camera off, the only camera that can see the meshes is the onlooker
        // placed 5 m behind and 1 m above the body.
        foreach (var c in Object.FindObjectsOfType<Camera>()) c.enabled = false;   // an onlooker's camera instead of the scene's
        var eye = new GameObject("onlooker", typeof(Camera)).transform;
        eye.position = pawn.body.transform.position + new Vector3(0, 1, -5);
        Host.Step();
        Assert.True(lod.isVisible);
        meshes[0].enabled = false;
        Host.Step();
        Assert.True(lod.isVisible);                                    // the other LOD mesh is still seen
        // Turning the camera by 180° puts both meshes outside its view, so no mesh is visible any
        // more.
        eye.rotation = Quaternion.Euler(0, 180, 0);                    // looking away
        Host.Step();
        Assert.False(lod.isVisible);
    }

    [Fact]
    public void FxShieldShowsABlinkingShieldAroundARemoteTargetUntilItsTimeIsUp()
    {
        Start();
        var pawn = EnterMatch("Death match");
        FxShield.Show(false, pawn.transform, Vector3.up, 2f, 1.5f);
        Host.Step();
        var fx = Object.FindObjectOfType<FxShield>();
        // The last argument to Show (1.5) sets the scale.
        Assert.Equal(1.5f, fx.transform.localScale.x, 3);
        Input.SetAxis("Vertical", 1);
        var alphas = new List<float>();
        for (int i = 0; i < 30; i++)
        {
            Host.Step();
            // While the pawn walks forward, the shield stays within 0.3 of the pawn's position
            // plus the Vector3.up offset.
            Assert.True(Vector3.Distance(pawn.transform.position + Vector3.up, fx.transform.position) < 0.3f);
            alphas.Add(fx.GetComponent<Renderer>().material.GetColor("_TintColor").a);
        }
        // A spread of more than 0.3 in the alpha over 30 steps shows that the shield blinks.
        Assert.True(alphas.Max() - alphas.Min() > 0.3f);
        // The negation uses Unity's overloaded bool test on the component, which is true once it
        // has been destroyed.
        Assert.True(Host.RunUntil(() => !fx, 1.2f));

        FxShield.Show(true, pawn.transform, Vector3.up, 2f, 1.5f);
        Host.Step();
        // Passing true instead of false to Show leaves the renderer off.
        Assert.False(Object.FindObjectOfType<FxShield>().GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void TheStagesWaterCyclesThroughItsNormalMaps()
    {
        Start();
        EnterMatch("Death match");
        var water = Object.FindObjectOfType<AnimatedNormalMap>().GetComponent<Renderer>().material;
        var seen = new List<(string tex, float at)>();
        for (int i = 0; i < 50; i++)
        {
            Host.Step();
            var tex = water.GetTexture(Shader.PropertyToID("_BumpMap"));
            // Only a change of texture name is recorded, together with the time it was first seen.
            if (seen.Count == 0 || seen[^1].tex != tex.name) seen.Add((tex.name, Time.time));
        }
        var order = new[] { "water_n0", "water_n1", "water_n2" };
        for (int i = 1; i < seen.Count; i++)
        {
            // Each texture must be followed by the next in the order, wrapping so that water_n2
            // goes back to water_n0.
            Assert.Equal(order[(System.Array.IndexOf(order, seen[i - 1].tex) + 1) % 3], seen[i].tex);
            // The first entry holds the time observation began rather than a switch, so intervals
            // are checked from the second switch on, at 0.33 s to one decimal.
            if (i > 1) Assert.Equal(0.33f, seen[i].at - seen[i - 1].at, 1);
        }
        Assert.True(seen.Count >= 5);
    }

    [Fact]
    public void LookCenterPosTurnsEachBillboardLevelTowardsTheCenter()
    {
        Start();
        EnterMatch("Death match");
        var bm = Object.FindObjectOfType<BillboardManager>();
        var rot = bm.transform.rotation;
        bm.LookCenterPos();
        // LookCenterPos turns only the children; the manager's own rotation stays the same.
        Assert.Equal(rot, bm.transform.rotation);
        foreach (Transform tree in bm.transform)
        {
            Assert.Equal(0f, tree.forward.y, 3);
            // The tree's forward must point at the centre once heights are dropped, within half a
            // degree.
            Assert.True(Vector3.Angle(tree.forward, Flat(bm.centerPos - tree.position)) < 0.5f);
        }
    }

    [Fact]
    public void TheBirdsSoundGetsARandomClipVolumeAndPitchFromItsRanges()
    {
        Start();
        EnterMatch("Death match");
        var rnd = Object.FindObjectOfType<AudioRandomize>();
        var a = rnd.GetComponent<AudioSource>();
        Assert.Contains(a.clip, rnd.aClips);
        Assert.InRange(a.volume, rnd.minVol, rnd.maxVol);
        Assert.InRange(a.pitch, rnd.minPitch, rnd.maxPitch);
    }

    [Fact]
    public void ABarrelsHitEffectCtrlTakesEachDestroyEffectFromThePoolAtThePlace()
    {
        Start();
        EnterMatch("Death match");
        var fx = Object.FindObjectOfType<HitEffectCtrl>();
        var at = new Vector3(1, 2, 3);
        fx.Destroy(at, Quaternion.Euler(0, 90, 0));
        var shown = PoolManager.ins.GetComponentsInChildren<ParticleSystem>().Where(p => p.name.StartsWith("fx_")).ToArray();
        // Pooled instances carry a "(Clone)" suffix, which is stripped off; the planks effect must
        // come before the dust.
        Assert.Equal(new[] { "fx_planks", "fx_dust" }, shown.Select(p => p.name.Replace("(Clone)", "")));
        Assert.All(shown, p => Assert.Equal(at, p.transform.position));
    }

    [Fact]
    public void WalkingIntoTheGateTriggerOpensTheGateForThePawnsTeamOnly()
    {
        Start();
        var pawn = EnterMatch("Death match");
        var gate = Host.Find<Transform>("gate").gameObject;
        var trigger = Object.FindObjectOfType<Trigger>();
        // A barrel entering the trigger does not open the gate; only the pawn walking in later
        // does.
        trigger.OnTriggerEnter(Host.Find<Collider>("barrel"));
        Assert.True(gate.activeSelf);
        Input.SetAxis("Vertical", 1);
        Assert.True(Host.RunUntil(() => !gate.activeSelf, 2));
        // After the gate goes inactive, the pawn keeps walking past z = 1.
        Assert.True(pawn.transform.position.z > 1f);
    }

    // ---- the tutorial stage ----
    [Fact]
    public void WeatherFxFollowsTheCameraThatIsOnAtATenthOfASecond()
    {
        Start();
        var pawn = EnterMatch("Tutorial");
        var weather = Object.FindObjectOfType<WeatherFx>().transform;
        var cam = pawn.fpsCamRoot.GetComponentInChildren<Camera>().transform;
        Assert.False(SceneBase.ins.sceneCam.gameObject.activeSelf);
        // An x of 1000 is on the right half of the screen, where a held mouse button with Mouse X
        // at 1 turns the view.
        Input.SetMousePosition(new Vector3(1000, 300));             // turn with the mouse on the right half
        Input.SetMouseButton(0, true);
        Input.SetAxis("Mouse X", 1);
        Host.RunSeconds(0.5f);
        float Yaw(Transform t) => t.eulerAngles.y;
        // The weather's yaw must catch up with the camera's within 0.2 s, to within 0.01°.
        Assert.True(Host.RunUntil(() => Mathf.Abs(Mathf.DeltaAngle(Yaw(cam), Yaw(weather))) < 0.01f, 0.2f));
        Assert.True(Vector3.Distance(cam.position, weather.position) < 0.001f);
        Assert.Equal(0f, weather.eulerAngles.x, 3);
        float yaw = Yaw(weather);
        Host.Step();
        // On the very next step the weather's yaw stays the same while the camera keeps turning,
        // so the two end up more than 0.5° apart.
        Assert.Equal(yaw, Yaw(weather));
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(yaw, Yaw(cam))) > 0.5f);
    }

    [Fact]
    public void TheGodMoverWalksOrRunsByTheKeyboardAndItsBombGuideMarksWhereABombWouldLand()
    {
        Start();
        EnterMatch("Tutorial");
        var god = Host.Find<Rigidbody>("god");
        var start = god.position;
        Input.SetAxis("Vertical", 1);
        Host.RunSeconds(1);
        // 6 km/h is 6 / 3.6 ≈ 1.67 m in one second; holding Shift gives 20 / 3.6 ≈ 5.56 m.
        Assert.InRange(Vector3.Distance(start, god.position), 6 / 3.6f - 0.1f, 6 / 3.6f + 0.1f);
        Input.SetKey(KeyCode.LeftShift, true);
        start = god.position;
        Host.RunSeconds(1);
        Assert.InRange(Vector3.Distance(start, god.position), 20 / 3.6f - 0.2f, 20 / 3.6f + 0.2f);
        Input.SetKey(KeyCode.LeftShift, false);
        Input.SetAxis("Vertical", 0);

        god.velocity = new Vector3(10, 0, 0);       // pushed sideways: the bomb lands ahead of the drop
        Host.Step();
        var mark = Host.Find<Transform>("bombMark");
        // (10, -51, 0) has a length of about 51.97, so the mark should sit about 40 × (0.19,
        // -0.98, 0) ≈ (7.7, -39.2, 0) from the body.
        Assert.True(Vector3.Distance(god.position + new Vector3(10, -51, 0).normalized * 40f, mark.position) < 0.01f);
        // The mark lies flat (pitch 90°) and keeps the body's yaw.
        Assert.True(Quaternion.Angle(Quaternion.Euler(90, god.rotation.eulerAngles.y, 0), mark.rotation) < 0.1f);
    }

    [Fact]
    public void TheHoverHoldsItsHeightOverTheGroundAndDrivesAndTurnsByTheKeyboard()
    {
        Start();
        EnterMatch("Tutorial");
        var hover = Host.Find<HoverMotor>("hover").transform;
        Host.RunSeconds(1);
        // After a second to settle, the hover floats between 2 and 3.5 over the ground.
        Assert.InRange(hover.position.y, 2f, 3.5f);
        var start = hover.position;
        Input.SetAxis("Vertical", 1);
        Input.SetAxis("Horizontal", 1);
        Host.RunSeconds(0.5f);
        Assert.True(Vector3.Dot(hover.position - start, Vector3.forward) > 2f);
        // Steering right raises the yaw to between 5° and 180°, while the height stays within the
        // same band.
        Assert.True(hover.eulerAngles.y > 5f && hover.eulerAngles.y < 180f);
        Assert.InRange(hover.position.y, 2f, 3.5f);
    }

    [Fact]
    public void TheFountainsPointsAreSegLengthApartAndItsPooledDropsFollowTheSquirtThatSentThem()
    {
        Start();
        EnterMatch("Death match");
        var squirt = Host.Find<Squirt>("fountain");
        Host.RunSeconds(1);
        for (int i = 1; i < squirt.points.Count; i++)
            Assert.Equal(0.5f, Vector3.Distance(squirt.points[i - 1].position, squirt.points[i].position), 3);
        var drop = Object.FindObjectOfType<SquirtParticle>();
        Assert.NotNull(drop);

        // The copy stands 30 m along z from the first fountain, so the drop's distance shows which
        // squirt it follows.
        var other = Object.Instantiate(squirt, squirt.transform.position + new Vector3(0, 0, 30), Quaternion.identity);
        Host.Step();
        drop.Init(other);       // a pooled drop handed out again by another squirt
        Host.RunSeconds(0.3f);
        // After Init with the copy, the drop stays within 3 m of the copy, not of the fountain
        // that first spawned it.
        Assert.True(Vector3.Distance(drop.transform.position, other.transform.position) < 3f);
    }

    [Fact]
    public void TheBodyShoutsOnAJumpAndStepsOnTheGroundOrInWaterAtMostEveryThirdOfASecond()
    {
        Start();
        var pawn = EnterMatch("Death match");
        var voice = pawn.aSource;
        var body = pawn.bodyHuman;
        var feet = pawn.GetComponent<AudioSource>();          // the body took its parent's source at Awake, before it was detached
        Input.SetKey(KeyCode.Space, true);
        Host.Step();
        Input.SetKey(KeyCode.Space, false);
        Assert.StartsWith("human_shout", voice.lastOneShot.name);

        Host.RunSeconds(0.5f);
        int steps = feet.oneShotCount;
        body.OnStep();
        body.OnStep();          // the second foot too soon after: no sound
        // Of the two steps in a row, only the first plays a sound, at volume 0.7.
        Assert.Equal(steps + 1, feet.oneShotCount);
        Assert.StartsWith("footstep", feet.lastOneShot.name);
        Assert.Equal(0.7f, feet.lastOneShotVolume);

        // The pawn is dropped from 5 m above a point beside the pool and the test waits until it
        // registers the water.
        pawn.rg.position = Example.Playground.PoolPos + new Vector3(-2, 5, 0);
        Assert.True(Host.RunUntil(() => pawn.water != null, 3));
        // The 0.4 s wait lets more than a third of a second pass since the last step sound, so the
        // next step is allowed to sound.
        Host.RunSeconds(0.4f);
        body.OnStep();
        Assert.Equal("footstepWater0", feet.lastOneShot.name);
    }
}
