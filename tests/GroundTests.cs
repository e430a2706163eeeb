/*
 * Drives the player's pawn to each Playground piece and checks the physics, rendering, sound and
 * animation state that piece leaves behind. Every test starts with IntoDeathMatch, which sets the
 * shared pawn field, so it must run before Put or any read of pawn. Put moves the pawn's
 * Rigidbody. The host is then advanced by frames, steps or seconds, or polled with Host.RunUntil
 * under a time limit. Expected motion is recomputed from PhotonT with the same PingPong, Lerp and
 * Playground.Ease curve, and most tests end by requiring Host.errorCount to be zero.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using static Play;

// The ground: the Death match stage's pool, floating crate, moving platforms, jump pad and cushion, slide zone and
// pendulums (Example.Playground), with the player's pawn in the match. Where walking there is not the point, the pawn
// is put at the piece, as a player getting there would be.
public class GroundTests
{
    /// <summary>
    /// Assigned by IntoDeathMatch at the top of each test. xUnit builds a new instance for every
    /// test, so no pawn carries over between tests.
    /// </summary>
    PawnHuman pawn;

    void IntoDeathMatch() { Start(); pawn = EnterMatch("Death match"); }
    /// <summary>
    /// Moves the Rigidbody rather than the transform, and clears its velocity so a fall or walk
    /// from before does not carry into the new spot.
    /// </summary>
    void Put(Vector3 pos) { pawn.rg.position = pos; pawn.rg.velocity = Vector3.zero; }
    static float PhotonT => GameManager.ins.photonT;
    /// <summary>
    /// Euler yaw in 0..360, so differences are taken with Mathf.DeltaAngle, where a wrap past 360
    /// reads as a small turn.
    /// </summary>
    static float Yaw(Transform t) => t.eulerAngles.y;
    /// <summary>
    /// The HUD counts as up while its damage image is active in the hierarchy.
    /// </summary>
    static bool HudShown => UiControl.ins.r.img_dmg.gameObject.activeInHierarchy;

    [Fact]
    public void APawnFallingIntoThePoolSwimsUnderItsFogWhichSurfacingLiftsAndClimbingOutWalksAgain()
    {
        IntoDeathMatch();
        var water = Object.FindObjectOfType<Water>();
        Color fogColor = RenderSettings.fogColor; float fogDensity = RenderSettings.fogDensity;
        var ambient = SceneControl.ins.aSources[1];

        // Dropped 5 m above the pool and 2 m off its centre on x, which is why the splash must sit
        // at PoolPos.x - 2.
        Put(Playground.PoolPos + new Vector3(-2, 5, 0));
        Assert.True(Host.RunUntil(() => pawn.state == Controllable.State.Swim, 3));
        Assert.Same(water, pawn.water);
        Assert.False(pawn.rg.useGravity);
        Assert.Equal(5f, pawn.rg.drag);
        // Single throws on none or on several, so this also proves exactly one splash effect is
        // pooled.
        var splash = PoolManager.ins.transform.Cast<Transform>().Single(t => t.name.StartsWith("fx_splash"));
        Assert.True(splash.gameObject.activeSelf);
        Assert.Equal(Playground.PoolSurfaceY, splash.position.y, 3);                 // on the surface, above the pawn
        Assert.Equal(Playground.PoolPos.x - 2, splash.position.x, 3);

        Host.RunFrames(3);                                                           // its eyes are under the surface
        Assert.True(pawn.control.curCam.camTr.position.y < Playground.PoolSurfaceY);
        Assert.Equal(water.fogColor, RenderSettings.fogColor);
        Assert.Equal(water.fogDensity, RenderSettings.fogDensity);
        Assert.Equal(pawn.bodyHuman.sound.underWater, pawn.aSource.clip);
        Assert.False(HudShown);

        // 1.4 m under the surface the pawn still swims, but fog and clip must return to the values
        // saved before the dive.
        Put(new Vector3(pawn.rg.position.x, Playground.PoolSurfaceY - 1.4f, pawn.rg.position.z));   // it comes up, head out
        Host.RunFrames(3);
        Assert.Equal(Controllable.State.Swim, pawn.state);
        Assert.Equal(fogColor, RenderSettings.fogColor);
        Assert.Equal(fogDensity, RenderSettings.fogDensity);
        Assert.Equal(pawn.bodyHuman.sound.swim, pawn.aSource.clip);
        Assert.True(ambient.isPlaying);                                              // the ambience comes back

        // 6 m along z from the pool centre is dry floor. RunUntil allows 1 s for the state to fall
        // back to Idle.
        Put(Playground.PoolPos + new Vector3(-2, 0, 6));                             // out on the floor beside the pool
        Assert.True(Host.RunUntil(() => pawn.state == Controllable.State.Idle, 1));
        Assert.Null(pawn.water);
        Assert.Equal(0f, pawn.rg.drag);
        Assert.True(HudShown);
        Assert.Equal(fogDensity, RenderSettings.fogDensity);
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void AWeaponSwitchCutShortByThePoolLeavesTheNextSwitchOpen()
    {
        IntoDeathMatch();
        // Waits for canChangeSI so the pistol click really starts a switch, which the swim then
        // interrupts within 0.5 s.
        Assert.True(Host.RunUntil(() => pawn.canChangeSI, 3));
        Do(Player.Click("btn_shortcut2"));                                           // the pistol, and into the water before it is in hand
        Put(Playground.PoolPos + new Vector3(-2, 1, 0));
        Assert.True(Host.RunUntil(() => pawn.state == Controllable.State.Swim, 0.5f));
        Put(Playground.PoolPos + new Vector3(-2, 0, 6));
        Assert.True(Host.RunUntil(() => pawn.state == Controllable.State.Idle, 1));
        // The item behind shortCutBtns[1] is read before the click and compared by reference. If
        // the cut-short switch left switching blocked, the 3 s wait fails.
        var rifle = UiShortCutManager.ins.shortCutBtns[1].si;
        Do(Player.Click("btn_shortcut1"));
        Assert.True(Host.RunUntil(() => pawn.btnThings[0] == rifle, 3));
    }

    [Fact]
    public void TheCrateDroppedInThePoolFloatsBelowItsSurfaceAndFallsOnceOutOfIt()
    {
        IntoDeathMatch();                                                            // the crate fell in when the stage loaded
        var crate = Object.FindObjectOfType<WaterFloatingObj>();
        var rg = crate.GetComponent<Rigidbody>();
        // Four samples half a second apart: the crate stays between PoolSurfaceY + offsetY - 0.5
        // and the surface, with buoyancy enabled and drag 5.
        for (int i = 0; i < 4; i++)
        {
            Assert.InRange(crate.transform.position.y, Playground.PoolSurfaceY + crate.offsetY - 0.5f, Playground.PoolSurfaceY);
            Assert.True(crate.enabled);
            Assert.Equal(5f, rg.drag);
            Host.RunSeconds(0.5f);
        }

        // 3 m on x and 6 m on z from the pool centre at height 2 is outside the water, so it must
        // fall and settle within 1.5 s.
        rg.position = new Vector3(Playground.PoolPos.x + 3, 2, Playground.PoolPos.z + 6);   // pushed out over the edge
        Host.RunSeconds(1.5f);
        Assert.False(crate.enabled);
        Assert.True(rg.useGravity);
        Assert.Equal(0f, rg.drag);
        Assert.Equal(1f, rg.angularDrag);
        // Precision 1 rounds both sides to one decimal, so a resting height of roughly 0.45 to
        // 0.55 passes.
        Assert.Equal(0.5f, crate.transform.position.y, 1);                          // on the floor
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void PlatformsTurnByTheirAngSpeedAndSlideAlongTheirPathOnPhotonTAndThePawnOnOneTurnsWithIt()
    {
        IntoDeathMatch();
        var turning = Host.Find<PlatformMoving>("platform_turning");
        var sliding = Host.Find<PlatformMoving>("platform_sliding");
        Put(Playground.TurningPos + new Vector3(1, 0, 0));                           // standing on its deck
        // One second to land before the yaw and angle baselines are taken.
        Host.RunSeconds(1);
        float pawnYaw = Yaw(pawn.transform), angY = turning.angY;

        Host.RunSeconds(2);
        Assert.Equal(PhotonT * 20f, turning.angY, 3);                                // angSpeed 20, not 5
        // The deck is tilted -90 on x and its spin shows on local z, checked to within 0.01
        // degree.
        Assert.True(Quaternion.Angle(Quaternion.Euler(-90, 0, PhotonT * 20f), turning.transform.rotation) < 0.01f);
        // Two seconds at 20 degrees per second gives 40, compared to whole degrees.
        Assert.Equal(40f, turning.angY - angY, 0);
        // The pawn's own yaw changed by the deck's turn to a tenth of a degree, which is what
        // riding it means.
        Assert.Equal(turning.angY - angY, Mathf.DeltaAngle(pawnYaw, Yaw(pawn.transform)), 1);
        Assert.Equal(0f, sliding.angY);                                              // angSpeed 0: it does not turn

        for (int i = 0; i < 3; i++)
        {
            // The slide ping-pongs over 4 s of the clock and is eased. For example, a
            // previous-frame clock of 5 gives PingPong 3 and t = 0.75.
            float t = Mathf.PingPong(PhotonT - Time.deltaTime, 4f) / 4f;          // MovePosition lands at the next physics step
            var expected = Vector3.Lerp(Playground.SlidingPos, Playground.SlidingPos + Playground.SlidingEnd, Playground.Ease().Evaluate(t));
            Assert.True(Vector3.Distance(expected, sliding.transform.position) < 0.01f, expected + " " + sliding.transform.position);
            // A 1.3 s spacing puts the three samples at different points of the path.
            Host.RunSeconds(1.3f);
        }
        Input.SetAxis("Vertical", 1);                                                // walked off the turning deck: down on the floor
        // A y below 0.05 is taken as standing on the floor.
        Assert.True(Host.RunUntil(() => pawn.transform.position.y < 0.05f, 3));
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void TheJumpPadThrowsAPawnJumpingOntoItAlongItsJumpDirAndTheCushionTakesOutItsFall()
    {
        IntoDeathMatch();
        var jumpDir = Host.Find<PlatformJump>("jumpPad").transform.Find("jumpDir");
        // 5 m south of the pad, so a short walk north and a jump land it on the pad.
        Put(Playground.JumpPadPos + new Vector3(0, 0, -5));
        Host.RunSeconds(0.3f);
        Input.SetAxis("Vertical", 1);
        Host.RunSeconds(0.4f);
        // Space is held for a single step, so the jump is one press.
        Input.SetKey(KeyCode.Space, true); Host.Step(); Input.SetKey(KeyCode.Space, false);
        Input.SetAxis("Vertical", 0);

        // v is the previous step's velocity, launch the first step-to-step rise in y speed over 5,
        // fall the velocity just before FallingLoop, and caught the velocity one step after it.
        Vector3 v = pawn.rg.velocity, launch = Vector3.zero, fall = Vector3.zero, caught = Vector3.zero;
        float top = 0;
        // At most 240 steps, and the loop ends as soon as fall is set.
        for (int i = 0; i < 240 && fall == Vector3.zero; i++)
        {
            Host.Step();
            var now = pawn.rg.velocity;
            if (launch == Vector3.zero && now.y - v.y > 5) launch = now - v;
            if (pawn.anim.currentState == "FallingLoop") { fall = v; Host.Step(); caught = pawn.rg.velocity; }   // its push lands at the next physics step
            top = Mathf.Max(top, pawn.rg.position.y);
            v = now;
        }
        Assert.True((launch - jumpDir.forward * 12f).magnitude < 1f, launch.ToString());   // jumpVelY along jumpDir, gravity aside
        Assert.True(top > 15, "apex " + top);                                        // a jump alone reaches 5 m

        Assert.True(fall.y < -15, "falling at " + fall);                             // into the cushion,
        Assert.True(caught.y > -2.5f, "caught at " + caught);                        // whose push takes the fall out
        Assert.True(Host.RunUntil(() => pawn.anim.currentState == "JumpIdleLand", 2));
        var landed = pawn.rg.position - Playground.CushionPos;
        // The landing must lie inside the cushion's footprint: half of CushionSize.x on x and half
        // of CushionSize.y on z from its centre.
        Assert.True(Mathf.Abs(landed.x) < Playground.CushionSize.x / 2 && Mathf.Abs(landed.z) < Playground.CushionSize.y / 2, landed.ToString());
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void TheSlideZoneForcesItsAnimationOnTheWayInAndHandsBackToTheAnimatorOnTheWayOut()
    {
        IntoDeathMatch();
        // 6 m south of the zone. The asserts below expect entry about 4 m before its centre and
        // exit about 4 m past it.
        Put(Playground.ForceAnimPos + new Vector3(0, 0, -6));
        Host.RunSeconds(0.3f);
        pawn.anim.SetBool(AnimParam.checkType, false);                               // the animator has used the last checkType
        Input.SetAxis("Vertical", 1);
        Assert.True(Host.RunUntil(() => pawn.anim.currentState == Playground.ForcedAnim, 2));
        Assert.InRange(pawn.rg.position.z, Playground.ForceAnimPos.z - 4.5f, Playground.ForceAnimPos.z - 3.5f);
        // checkType stays false while the forced animation plays and must turn true again within 3
        // s as the pawn leaves.
        Assert.False(pawn.anim.GetBool(AnimParam.checkType));
        Assert.True(Host.RunUntil(() => pawn.anim.GetBool(AnimParam.checkType), 3));
        Assert.InRange(pawn.rg.position.z, Playground.ForceAnimPos.z + 3.5f, Playground.ForceAnimPos.z + 4.5f);
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void ThePendulumsSwingBetweenTheirAnglesOnPhotonTOutOfStepByTheirOffset()
    {
        IntoDeathMatch();
        var pendulums = new[] { Host.Find<TrapPandulum>("pendulum_0"), Host.Find<TrapPandulum>("pendulum_1") };
        float min = 0, max = 0;
        // Each of 180 steps compares both pendulums with Lerp(-60, 60) of the eased PingPong over
        // 3 s, shifted by each one's tOffset.
        for (int i = 0; i < 180; i++)
        {
            Host.Step();
            foreach (var p in pendulums)
            {
                // For example, PhotonT + tOffset = 4.5 gives PingPong 1.5 and t = 0.5.
                float ang = Mathf.Lerp(-60, 60, Playground.Ease().Evaluate(Mathf.PingPong(PhotonT + p.tOffset, 3f) / 3f));
                Assert.True(Quaternion.Angle(Quaternion.Euler(ang, 0, 0), p.transform.localRotation) < 0.01f, p.name + " at " + PhotonT);
            }
            // DeltaAngle maps Euler x from 0..360 into -180..180, so a swing to -60 reads as -60
            // rather than 300.
            float a0 = Mathf.DeltaAngle(0, pendulums[0].transform.localEulerAngles.x);
            min = Mathf.Min(min, a0); max = Mathf.Max(max, a0);
        }
        // Extremes within 2 degrees of plus and minus 60 show that the steps covered a full swing.
        Assert.True(min < -58 && max > 58, min + " .. " + max);

        GameManager.ins.photonT = 100;                                               // as a later client gets it from the master
        // One step after the clock jumps, the pose must already match the new time.
        Host.Step();
        float t = Mathf.PingPong(PhotonT, 3f) / 3f;
        Assert.True(Quaternion.Angle(Quaternion.Euler(Mathf.Lerp(-60, 60, Playground.Ease().Evaluate(t)), 0, 0), pendulums[0].transform.localRotation) < 0.01f);
        Assert.Equal(0, Host.errorCount);
    }
}
