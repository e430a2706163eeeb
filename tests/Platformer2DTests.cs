using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using static Play;

// The 2D platformer: the title's quick start (as the platformer's title has it) into the stage, the character select
// and buy, moving, the skills, hits and death.
public class Platformer2DTests
{
    // From the title into the platformer's room, until the character select shows its previews.
    static PawnSelector_2d Enter(float gold = 0)
    {
        Fresh();
        PlayerPrefs.SetString("csd", "{\"lv\":1,\"nick\":\"Jay\",\"gold\":" + gold + "}");
        Platformer2DScene.quickStartHere = true;
        Title();
        Do(Example.Player.Click("Quick start"));
        Assert.True(Host.RunUntil(() => Object.FindObjectOfType<PawnSelector_2d>() && Previews().Length == 2, 30));
        Host.RunSeconds(0.2f);
        return Object.FindObjectOfType<PawnSelector_2d>();
    }

    static PawnSimple2D[] Previews() => Object.FindObjectsOfType<PawnSimple2D>().Where(p => p.gameObject.layer == 12).OrderBy(p => p.idx).ToArray();

    // A short tap on a preview, as the select screen reads it (mouse down and up within 0.2 s).
    static void Tap(PawnSimple2D preview)
    {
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
        Host.RunSeconds(5.5f);
        return (PawnSimple2D)GameManager.ins.localCtrl;
    }

    [Fact]
    public void EnteringMakesTheRoomPlaysTheBgmAndTheSelectShowsEveryPawnThenBuysAndSpawnsOne()
    {
        var prefs = "";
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
        Assert.Equal(20f, User.ins.csd.gold);
        Assert.True(Shows("20G") && Shows("Select"));
        prefs = PlayerPrefs.GetString("userS");
        Assert.Contains(Platformer2DScene.Archer, prefs);

        Do(Example.Player.Click("Select"));
        Assert.Equal(Platformer2DScene.Archer, User.ins.s.pawnSs[0].path);
        Assert.False(Object.FindObjectOfType<PawnSelector_2d>());
        Assert.True(Host.RunUntil(() => GameManager.ins.localCtrl, 2));
        var pawn = (PawnSimple2D)GameManager.ins.localCtrl;
        Host.Step();
        Assert.Equal("Archer", pawn.fullName.en);
        Assert.Equal(Stage.ins.spawnRoots[pawn.faction][0].position.x, pawn.transform.position.x, 1);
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
}
