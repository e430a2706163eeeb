using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using static Play;

// The 2D platformer: the title's quick start into the stage, the character select
// and buy, moving, the skills, hits and death.
public class Platformer2DTests
{
    // From the title into the platformer's room, until the character select shows its previews.
    static PawnSelector_2d Enter(float gold = 0)
    {
        Fresh();
        // The gold goes straight into the JSON: 50 gives "gold":50.
        PlayerPrefs.SetString("csd", "{\"lv\":1,\"nick\":\"Jay\",\"gold\":" + gold + "}");
        Title();
        QuickStart(Platformer2DScene.StagePath);
        // Both previews, Knight and Archer, must be up before a test taps one.
        Assert.True(Host.RunUntil(() => Object.FindObjectOfType<PawnSelector_2d>() && Previews().Length == 2, 30));
        Host.RunSeconds(0.2f);
        return Object.FindObjectOfType<PawnSelector_2d>();
    }

    /// <summary>
    /// Previews are the pawns on layer 12, ordered by idx so [0] is the Knight and [1] the Archer.
    /// A spawned pawn is not on it.
    /// </summary>
    static PawnSimple2D[] Previews() => Object.FindObjectsOfType<PawnSimple2D>().Where(p => p.gameObject.layer == 12).OrderBy(p => p.idx).ToArray();

    // A short tap on a preview, as the select screen reads it (mouse down and up within 0.2 s).
    static void Tap(PawnSimple2D preview)
    {
        // One unit above the pawn's pivot, so the tap lands on its body. Down and up are one step
        // apart, well inside 0.2 s.
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(preview.transform.position + Vector3.up));
        Input.SetMouseButton(0, true);
        Host.Step();
        Input.SetMouseButton(0, false);
        Host.Step();
    }

    // The free Knight selected; returns the spawned local pawn once its spawn blink is over.
    static PawnSimple2D Play2D()
    {
        Enter();
        Tap(Previews()[0]);
        Do(Example.Player.Click("Select"));
        Assert.True(Host.RunUntil(() => GameManager.ins.localCtrl && ((PawnSimple2D)GameManager.ins.localCtrl).enabled, 5));
        // 5.5 s outlasts the spawn blink, so the pawn can be hit and controlled.
        Host.RunSeconds(5.5f);
        return (PawnSimple2D)GameManager.ins.localCtrl;
    }

    [Fact]
    public void EnteringMakesTheRoomPlaysTheBgmAndTheSelectShowsEveryPawnThenBuysAndSpawnsOne()
    {
        Enter(50);
        Assert.True(PhotonNetwork.inRoom);
        Assert.Equal("Platformer2D", PhotonNetwork.room.CustomProperties["stage"]);
        var bgm = SceneControl.ins.r.aSources_bgm[0];
        Assert.True(bgm.isPlaying && bgm.clip.name == "bgm_platformer");
        Assert.Equal(0, PhotonNetwork.player.CustomProperties["kills"]);
        Assert.Equal(new[] { "Knight", "Archer" }, Previews().Select(p => p.fullName.en));

        Tap(Previews()[1]);
        Assert.True(Shows("Archer") && Shows("Shoots arrows from afar.") && Shows("Buy (30G)"));
        Assert.Contains(Example.Player.Texts(), t => t.Contains("Price : 30") && t.Contains("Defense : 10"));
        Assert.Contains(Example.Player.Texts(), t => t.Contains("Shoot") && t.Contains("Power : 25"));
        Do(Example.Player.Click("Buy (30G)"));
        Assert.True(Shows("It will cost 30G. Do you want to buy?"));
        Do(Example.Player.Click("Yes"));
        // 50 - 30 = 20.
        Assert.Equal(20f, User.ins.csd.gold);
        Assert.True(Shows("20G") && Shows("Select"));
        // The purchase is saved at once, not only on leaving.
        var prefs = PlayerPrefs.GetString("userS");
        Assert.Contains(Platformer2DScene.Archer, prefs);

        Do(Example.Player.Click("Select"));
        // The selected pawn becomes the first pawn save.
        Assert.Equal(Platformer2DScene.Archer, User.ins.s.pawnSs[0].path);
        Assert.False(Object.FindObjectOfType<PawnSelector_2d>());
        Assert.True(Host.RunUntil(() => GameManager.ins.localCtrl, 2));
        var pawn = (PawnSimple2D)GameManager.ins.localCtrl;
        // One more step so the spawned pawn has taken on its data.
        Host.Step();
        Assert.Equal("Archer", pawn.fullName.en);
        Near(Stage.ins.spawnRoots[pawn.faction][0].position.x, pawn.transform.position.x);
        Assert.Empty(Previews());
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void BuyingWithTooLittleGoldIsRefused()
    {
        Enter(10);
        Tap(Previews()[1]);
        Do(Example.Player.Click("Buy (30G)"));
        Assert.True(Shows("Not enough gold."));
        Assert.Equal(10f, User.ins.csd.gold);
        Assert.DoesNotContain(User.ins.s.pawnSs, s => s.path == Platformer2DScene.Archer);
        Assert.False(Shows("Select"));
    }

    static void Near(float expected, float actual, float tol = 0.1f) => Assert.InRange(actual, expected - tol, expected + tol);
    /// <summary>
    /// Down and up land on separate frames, so the press is seen once.
    /// </summary>
    static void Press(KeyCode k) { Input.SetKey(k, true); Host.Step(); Input.SetKey(k, false); Host.Step(); }
    static void Walk(PawnSimple2D pawn, float dir, System.Func<bool> until, float maxSec = 6)
    {
        Input.SetAxis("Horizontal", dir);
        Assert.True(Host.RunUntil(until, maxSec));
        // The axis is reset so later steps start without walking.
        Input.SetAxis("Horizontal", 0);
    }

    [Fact]
    public void TheKnightWalksJumpsTwiceRidesThePlatformRollsOffTheWallAndClimbsTheLadderWhileTheCameraFollows()
    {
        var pawn = Play2D();
        var tr = pawn.transform;
        var cam = CamControl.ins.transform;
        var far = Object.FindObjectsOfType<ParallaxObj>().First(p => p.name.StartsWith("bg_far")).transform;
        var lift = Object.FindObjectsOfType<Platform2D>().First(p => !p.name.Contains("loop"));
        var loop = Object.FindObjectsOfType<Platform2D>().First(p => p.name.Contains("loop")).transform;
        Vector3 cam0 = cam.position, far0 = far.position, loop0 = loop.position;

        Walk(pawn, 1, () => tr.position.x > 6.3f);
        Host.RunSeconds(0.3f);
        Assert.True(cam.position.x > cam0.x + 1);
        // The far background follows 0.9 of the camera's move: the camera 2 m on gives the layer
        // 1.8 m on.
        Near(far0.x + (cam.position.x - cam0.x) * 0.9f, far.position.x);
        Press(KeyCode.Space);
        Host.RunSeconds(0.2f);
        Assert.True(tr.position.y > 1);
        Press(KeyCode.Space);                                           // the double jump rolls
        Assert.True(pawn.anim.IsInState("Humanoid_Roll"));
        // A light nudge in the air, so the roll comes down on the lift.
        Input.SetAxis("Horizontal", 0.15f);
        Host.RunSeconds(0.2f);
        Input.SetAxis("Horizontal", 0);
        Host.RunSeconds(1.2f);
        // "platform" is the pawn's private field for what it stands on.
        Assert.Same(lift, Inspector.Get(pawn, "platform"));
        float liftY = lift.transform.position.y;
        Host.RunSeconds(0.5f);
        Assert.True(System.Math.Abs(liftY - lift.transform.position.y) > 0.1f);
        Near(lift.transform.position.y + 0.25f, tr.position.y);   // carried on its top
        Assert.NotEqual(loop0, loop.position);                            // the inverse spline platform goes round too

        Walk(pawn, 1, () => tr.position.x > 11.6f);
        Host.RunSeconds(0.3f);
        Assert.True(cam.position.x <= 6.01f);                            // the camera stays within its limits
        Press(KeyCode.Space);
        Host.RunSeconds(0.15f);
        Press(KeyCode.Space);                                           // in the air against the wall: roll off it
        // A negative right.x means it now faces left, away from the wall.
        Assert.True(tr.right.x < 0);
        Host.RunSeconds(0.5f);
        Assert.True(tr.position.x < 10.5f);

        // A gravity scale of 0 marks the pawn as on the ladder; 2 is its normal value once off.
        Walk(pawn, -1, () => pawn.rg2d.gravityScale == 0, 8);          // OnLadderEnter
        Input.SetAxis("Vertical", 1);
        Host.RunSeconds(1.2f);
        Input.SetAxis("Vertical", 0);
        Host.RunSeconds(1f);
        Assert.Equal(2f, pawn.rg2d.gravityScale);                       // OnLadderExit at the top
        Near(3f, tr.position.y);                            // on the ledge
        Assert.Equal(0, Host.errorCount);
    }

    // One client here, so another player's fighter is stood in for by a second Knight this client instantiates for
    // team A before the player selects (the player then joins team R). The test presses its buttons as its player would.
    static (PawnSimple2D me, PawnSimple2D rival) Duel()
    {
        Enter();
        var root = Stage.ins.spawnRoots[Faction.A][0];
        // The pawn save goes in as JSON in the instantiation data, as a player's own spawn would.
        var data = Newtonsoft.Json.JsonConvert.SerializeObject(new PawnS { name = "Rival", path = Platformer2DScene.Knight, faction = Faction.A });
        var rival = PhotonNetwork.Instantiate(Platformer2DScene.Knight, root.position, root.rotation, 0, new object[] { data }).GetComponent<PawnSimple2D>();
        // One step so the rival has spawned into team A before the player picks.
        Host.Step();
        Tap(Previews()[0]);
        Do(Example.Player.Click("Select"));
        Assert.True(Host.RunUntil(() => GameManager.ins.localCtrl && ((PawnSimple2D)GameManager.ins.localCtrl).enabled, 5));
        Host.RunSeconds(5.5f);                                           // the spawn blink is over
        var me = (PawnSimple2D)GameManager.ins.localCtrl;
        // Team A already holds the rival, so the player lands in R.
        Assert.Equal(Faction.R, me.faction);
        return (me, rival);
    }

    static StatS Stat(PawnSimple2D p, string name) => (StatS)Inspector.Get(p, name);

    // Walks a pawn (by the input its player gives) until it is within reach of the other, facing it.
    static void CloseIn(PawnSimple2D walker, PawnSimple2D target, System.Action<float> input)
    {
        Assert.True(Host.RunUntil(() =>
        {
            float dx = target.transform.position.x - walker.transform.position.x;
            // Within 1.1 m the input stops, so the last non-zero input left the walker facing the
            // target.
            input(System.Math.Abs(dx) < 1.1f ? 0 : System.Math.Sign(dx));
            // The walker must have stopped too, or a skill would fire mid-slide.
            return System.Math.Abs(dx) < 1.1f && walker.rg2d.velocity.x == 0;
        }, 8));
        Host.Step();
    }

    [Fact]
    public void TheSkillButtonsSlashDashThrowGuardAndCastABuff()
    {
        var (me, rival) = Duel();
        CloseIn(me, rival, x => Input.SetAxis("Horizontal", x));
        Do(Example.Player.Press("Skill 1") && Example.Player.Release("Skill 1"));   // Slash: Physics2D ray, OnHit
        Host.RunSeconds(0.5f);
        Assert.Equal(100 - 30 * 0.8f, rival.hp.c, 2);                   // the rival's defense 20 takes a fifth off
        Assert.True(me.stamina.c < me.stamina.m);

        float x = me.transform.position.x;
        Do(Example.Player.Press("Skill 2") && Example.Player.Release("Skill 2"));   // Dash (Transfer)
        Host.RunSeconds(0.2f);
        // The dash raises defense to 50 while it lasts; 0.7 s in, it is back at 20.
        Assert.Equal(50f, Stat(me, "defense").c);
        Assert.True(System.Math.Abs(me.transform.position.x - x) > 1.5f);
        Host.RunSeconds(0.5f);
        Assert.Equal(20f, Stat(me, "defense").c);

        Stat(rival, "defense").c = 0;                                   // an undefended rival takes the whole power
        Do(Example.Player.Press("Skill 3") && Example.Player.Release("Skill 3"));   // Throw dagger (Range): a Shot2D from the pool
        Host.RunSeconds(0.2f);
        // 76 - 15 = 61.
        Assert.Equal(100 - 30 * 0.8f - 15, rival.hp.c, 2);

        Do(Example.Player.Press("Skill 4"));                            // Guard while held
        Host.RunSeconds(0.3f);
        // Held guard sets defense to 100; letting go restores 20.
        Assert.Equal(100f, Stat(me, "defense").c);
        Do(Example.Player.Release("Skill 4"));
        Host.RunSeconds(0.3f);
        Assert.Equal(20f, Stat(me, "defense").c);
        Do(Example.Player.Press("Skill 4"));                            // guarding, jumps and lets go in the air
        Host.RunSeconds(0.3f);
        Press(KeyCode.Space);
        Host.RunSeconds(0.1f);
        Do(Example.Player.Release("Skill 4"));
        Host.RunSeconds(0.1f);
        // Letting go in the air restores the same values as on the ground: defense 20 and speed
        // factor 1.
        Assert.Equal(20f, Stat(me, "defense").c);
        Assert.Equal(1f, (float)Inspector.Get(me, "speedFactor"));
        Host.RunSeconds(1);

        Do(Example.Player.Press("Skill 5") && Example.Player.Release("Skill 5"));   // Iron stance: the Slow buff from BuffManager
        Host.RunSeconds(0.2f);
        // The slow halves the speed, from 5 to 2.5.
        Assert.Equal(2.5f, Stat(me, "speed").c);
        Assert.Single(me.buffs);
        var aura = me.GetComponentInChildren<SpriteEffect>();               // its SpriteEffect on while it lasts
        Assert.True(aura.gameObject.activeSelf);
        // Gone by about 3.4 s after the cast, taking its effect with it.
        Host.RunSeconds(3.2f);
        Assert.Equal(5f, Stat(me, "speed").c);
        Assert.Empty(me.buffs);
        Assert.False(aura.gameObject.activeSelf);
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void AThrownDaggerFliesHitsTheRivalInItsWayAndIsGoneAfterItsLife()
    {
        var (me, rival) = Duel();                                       // facing the rival, 8 m off
        // Throws and returns the active Shot2D, the single one in play.
        System.Func<Shot2D> thrown = () => { Do(Example.Player.Press("Skill 3") && Example.Player.Release("Skill 3")); Host.RunSeconds(0.1f); return Object.FindObjectOfType<Shot2D>(); };
        var dagger = thrown();
        float x = dagger.transform.position.x;
        Host.RunSeconds(0.1f);
        Near(x - 1.5f, dagger.transform.position.x);                    // along the thrower's facing at 15 m/s
        Assert.True(Host.RunUntil(() => !dagger.gameObject.activeSelf, 1));
        // 100 - 15 × 0.8 = 88.
        Assert.Equal(100 - 15 * 0.8f, rival.hp.c, 2);                  // the rival's defense 20 takes a fifth off
        Assert.True(rival.t_NoControl > 0 && rival.gameObject.layer == 13);   // knocked back, blinking
        Assert.Same(dagger, thrown());                                  // from the pool again; the blinking rival is not hit
        Host.RunSeconds(2.7f);
        // About 2.9 s at 15 m/s carries it past x -30.
        Assert.True(dagger.gameObject.activeSelf && dagger.transform.position.x < -30);
        Host.RunSeconds(0.3f);
        Assert.False(dagger.gameObject.activeSelf);                     // its life (3 s) is over
        Assert.Equal(100 - 15 * 0.8f, rival.hp.c, 2);
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void HitsTakeDefenseKnockBackAndBlinkAndTheFifthKillsThenTheCountdownRespawnsThePlayer()
    {
        var (me, rival) = Duel();
        // The rival's input comes straight through ApplyInput. Slot 0 is its Slash.
        System.Action slash = () => { CloseIn(rival, me, x => rival.ApplyInput(new Vector2(x, 0), Vector2.zero, 0)); rival.ToggleBtnSlotItem(0, true, null, 0); };
        slash();
        Host.RunSeconds(0.3f);
        Assert.Equal(100 - 30 * 0.8f, me.hp.c, 2);
        Assert.True(me.t_NoControl > 0 && me.gameObject.layer == 13);     // knocked back, the hit buff, blinking
        Assert.NotEqual(0f, me.rg2d.velocity.x);
        Assert.Equal(1f, UiControl.ins.r.img_buff.color.r);
        // Slashes are 1.2 s apart so each lands after the blink. At 24 a hit, four leave 4 hp and
        // the fifth kills.
        for (int i = 0; i < 10 && me.hp.c > 0; i++) { Host.RunSeconds(1.2f); slash(); Host.RunSeconds(0.3f); }
        Assert.True(me.hp.c <= 0);
        Assert.Null(GameManager.ins.localCtrl);
        Assert.Equal(1, User.ins.csd.deaths);
        Assert.Equal(1, PhotonNetwork.player.CustomProperties["deaths"]);
        Assert.Equal(1, User.ins.csd.kills);                            // the rival's kill is this client's too
        // 3 gold for the kill, from a start of none.
        Assert.Equal(3f, User.ins.csd.gold);
        Assert.Contains(Example.Player.Texts(), t => t.Contains("Jay killed Jay"));
        Assert.True(Shows("Respawn in"));
        // The respawn brings back the same pawn object.
        Assert.True(Host.RunUntil(() => GameManager.ins.localCtrl == me, 8));
        Assert.Equal(me.hp.m, me.hp.c);
        Near(Stage.ins.spawnRoots[Faction.R][0].position.x, me.transform.position.x);
        Assert.Equal(0, Host.errorCount);
    }
}
