/*
 * Checks the 3D match end to end through Play's helpers: spawning and the scoreboard, team
 * assignment, and movement by keyboard, HUD buttons, touches and script commands. It also covers a
 * battle royal round's state sequence and reward, death without the ad reward, and the gold saved
 * when quitting. Tests set input through Input and advance time with Host steps or seconds,
 * waiting with Host.RunUntil and a time limit where the game's timing varies.
 */
using UnityEngine;
using Xunit;
using static Play;

// The 3D match: rounds and the scoreboard, the player's pawn and moving it.
public class MatchTests
{
    [Fact]
    public void InDeathMatchThePawnSpawnsFromItsSavedPawnSAndTheScoreboardListsIt()
    {
        Start();
        var pawn = EnterMatch("Death match");
        Assert.True(pawn.isLocal);
        Assert.Equal(Faction.H, pawn.faction);
        Assert.Equal(100f, pawn.hp.c);
        Assert.Equal(Thing.Type.Hand, pawn.btnThings[0].type);
        Assert.Same(pawn, User.ins.pawn);
        Assert.Equal(0, Host.errorCount);

        // Escape held for one step opens the scoreboard; while it shows, UiControl stops taking
        // local input, and closing it turns that back on.
        Input.SetKey(KeyCode.Escape, true);
        Host.Step();
        Assert.True(Shows("Offline mode") && Shows("1. Player") && Shows("0K / 0D"));
        Assert.False(UiControl.ins.isUpdateLocalInput);
        Do(Example.Player.Click("Close"));
        Assert.True(UiControl.ins.isUpdateLocalInput);

        // The chat line shows the nick Jay inside a colour tag, then the text.
        Do(Example.Player.Type("hello all"));
        Assert.Contains(Example.Player.Texts(), t => t.Contains("Jay</color> : ") && t.Contains("hello all"));
    }

    [Fact]
    public void InTeamDeathMatchThePlayerIsPutInTheSmallerTeamAfterTheCountdown()
    {
        Start();
        Do(Example.Player.Click("Team death match"));
        Assert.True(Host.RunUntil(() => PhotonNetwork.inRoom, 30));
        Host.RunSeconds(0.5f);
        Assert.True(Shows("Offline mode") && Shows("Team A") && Shows("Team R"));
        // No pawn is controlled locally until the countdown ends; the wait allows 6 s for it.
        Assert.Null(GameManager.ins.localCtrl);
        Assert.True(Host.RunUntil(() => GameManager.ins.localCtrl, 6));
        // The team is not fixed, so either A or R passes.
        Assert.Contains(GameManager.ins.localCtrl.faction, new[] { Faction.A, Faction.R });
        Assert.False(UiPlayerList.ins.enabled);
    }

    [Fact]
    public void TheKeyboardAndTheHudButtonsWalkSprintCrouchDashAndJumpThePawn()
    {
        Start();
        var pawn = EnterMatch("Death match");
        var start = pawn.transform.position;
        Input.SetAxis("Vertical", 1);
        Host.RunSeconds(1);
        Assert.True(Vector3.Distance(start, pawn.transform.position) > 1f);

        Input.SetKey(KeyCode.LeftShift, true);
        Host.RunSeconds(1);
        Assert.Equal(Controllable.State.Sprint, pawn.state);
        Assert.True(pawn.stamina.c < pawn.stamina.m);
        Assert.True(CamEffect.ins.GetComponent<Camera>().fieldOfView > 70);      // the sprint widens the view
        Input.SetKey(KeyCode.LeftShift, false);
        Host.Step();
        Assert.Equal(Controllable.State.Idle, pawn.state);

        Input.SetAxis("Vertical", 0);
        Do(Example.Player.Click("Crouch"));
        Assert.Equal(Controllable.State.Crouch, pawn.state);
        // Crouching sets the capsule collider's height to 0.6; a second click stands the pawn up
        // again.
        Assert.Equal(0.6f, pawn.GetComponent<CapsuleCollider>().height, 2);
        Do(Example.Player.Click("Crouch"));
        Assert.Equal(Controllable.State.Idle, pawn.state);
        Input.SetKey(KeyCode.E, true);                       // evade: the human dashes
        Host.Step();
        Input.SetKey(KeyCode.E, false);
        Assert.True(pawn.anim.IsInState("Dash"));
        Host.RunSeconds(0.5f);
        // The height once the dash has settled is the ground the jump is measured from.
        float ground = pawn.transform.position.y;
        Input.SetKey(KeyCode.Space, true);
        Host.Step();
        Input.SetKey(KeyCode.Space, false);
        Host.RunSeconds(0.3f);
        Assert.True(pawn.transform.position.y > ground + 0.5f);
        Assert.True(Host.RunUntil(() => pawn.transform.position.y < ground + 0.05f, 3));
    }

    [Fact]
    public void ABattleRoyalRoundRunsItsTimelineWithTheSaftyZoneAndPaysTheFinishRewardOnce()
    {
        Start();
        QuickStart(Example.MatchScene.BattleRoyal);
        Assert.True(Host.RunUntil(() => Stage.ins, 10));
        Stage.ins.isSpawnBots = false;                       // this round without bots (BotTests has them)
        var states = new System.Collections.Generic.List<GameManager.State>();
        bool zoneWasOn = false;
        Assert.True(Host.RunUntil(() =>
        {
            // A state is added only when it differs from the last one added, so the list holds
            // each change once and can be compared with the exact four-step order.
            if (GameManager.ins && PhotonNetwork.inRoom && (states.Count == 0 || states[^1] != GameManager.ins.state)) states.Add(GameManager.ins.state);
            // The zone is sampled every frame and ORed, since by Finish it is off again.
            zoneWasOn |= SaftyZone.ins && SaftyZone.ins.isOn;
            return states.Contains(GameManager.State.Finish);
        }, 200));
        Assert.Equal(new[] { GameManager.State.Waiting, GameManager.State.Ready, GameManager.State.Playing, GameManager.State.Finish }, states);
        Assert.True(zoneWasOn);
        Assert.False(SaftyZone.ins.gameObject.activeSelf);
        Host.Step();
        Assert.True(Shows("Round over") && Shows("1. Jay") && Shows("1"));
        // Escape is pressed and released three times; the gold must still be 80 afterwards, so
        // these presses add no second payment.
        for (int i = 0; i < 3; i++) { Input.SetKey(KeyCode.Escape, true); Host.Step(); Input.SetKey(KeyCode.Escape, false); Host.Step(); }
        Assert.Equal(80f, User.ins.csd.gold);
    }

    [Fact]
    public void OnAPhoneTheLeftThumbMovesThePawnAndTheRightOneTurnsIt()
    {
        Start();
        Application.platform = RuntimePlatform.Android;
        var pawn = EnterMatch("Death match");
        Assert.IsType<JInputDualTouch>(UiControl.ins.curInput);
        var start = pawn.transform.position;
        var facing = pawn.transform.forward;
        // Both thumbs touch down in the same frame, the left one low on the screen and the right
        // one further right.
        Input.SetTouches(new Touch { position = new Vector2(200, 200), phase = TouchPhase.Began }, new Touch { position = new Vector2(1000, 300), phase = TouchPhase.Began });
        Host.Step();
        for (int i = 0; i < 30; i++)
        {
            // The left thumb is held 60 px above where it began while the right one slides 10 px
            // per frame, 290 px over the 30 frames.
            Input.SetTouches(new Touch { position = new Vector2(200, 260), phase = TouchPhase.Moved }, new Touch { position = new Vector2(1000 + i * 10, 300), phase = TouchPhase.Moved });
            Host.Step();
        }
        Input.SetTouches();
        Assert.True(Vector3.Distance(start, pawn.transform.position) > 0.5f);
        Assert.True(Vector3.Angle(facing, pawn.transform.forward) > 5f);
    }

    [Fact]
    public void TheAxisCommandTakesMouseXSoTheMouseTurnsThePawnRightAndItWalksThatWay()
    {
        Start();
        var pawn = EnterMatch("Death match");
        var facing = pawn.transform.forward;
        // Each command is split on spaces, so "axis Mouse X 1" arrives as four words with the
        // two-word axis name in the middle; the mouse is held for 8 frames of Mouse X at 1 before
        // walking forward.
        foreach (var c in new[] { "mouse 900 300 down", "axis Mouse X 1", "frames 8", "mouse 900 300 up", "axis Mouse X 0", "wait 1", "axis Vertical 1" }) Example.Program.Run(c.Split(' '));
        var start = pawn.transform.position;
        Host.RunSeconds(1);
        // A signed angle about up between 45 and 135 degrees means the walk bends to the right of
        // the first facing.
        Assert.InRange(Vector3.SignedAngle(facing, pawn.transform.position - start, Vector3.up), 45, 135);      // to the right
    }

    [Fact]
    public void WithoutTheAdRewardTheMasterAloneDyingIsHiddenAfterItsFall()
    {
        Start();
        // With AdRewardManager gone, the death takes the path without an ad reward.
        Object.Destroy(AdRewardManager.ins);                   // an app built with no ad reward
        var pawn = EnterMatch("Death match");
        pawn.OnHit(new DmgInfo { dmg = 1000 });                // no other player to take the master
        Host.RunSeconds(9);
        Assert.False(pawn.bodyHuman.gameObject.activeSelf);
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void QuitOnTheScoreboardLandsOnTheTitleWithTheGoldOfAKillSavedForTheNextStart()
    {
        // Start returns the prefs path, kept to point the restarted Host at the same save.
        var prefs = Start();
        EnterMatch("Death match");
        User.ins.csd.gold += 3;                                // a kill's pay (PawnHuman.Rpc_onDie), saved on leaving
        Input.SetKey(KeyCode.Escape, true);
        Host.Step();
        Do(Example.Player.Click("Quit"));
        Do(Example.Player.Click("Yes"));
        // Quit and its Yes must land on the title showing the 3G within 10 s.
        Assert.True(Host.RunUntil(() => Host.activeScene == Example.TitleScene.Name && Shows("3G"), 10));
        Host.Reset();                                          // the next start, on the same saved progress
        PlayerPrefs.path = prefs;
        Example.Scenes.Register();
        Title();
        Assert.True(Shows("3G"));
    }
}
