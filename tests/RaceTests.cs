/*
 * Drives the side-scroller race through the test host. Each test begins with EnterRace, which
 * resets the world and enters the race scene with the saved nickname Jay, so it must run before
 * anything else. The test then moves simulated time forward with Host.RunSeconds and
 * Host.RunUntil, and steers the local ride through Input.SetAxis. AddRider puts the user's first
 * pawn's first ride on the waiting list as one more rider. Private UI fields are read by name
 * through Inspector.Get. Each test ends by requiring that Host.errorCount is still zero.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using static Play;

// The 2D side-scroller race: the waiting room, the master's start, riding, the mini ranking and the finish.
public class RaceTests
{
    // Quick start into the race, until the player's ride waits at its slot.
    static RideCar EnterRace()
    {
        // Saved progress already holds the nickname, so the title skips the nickname popup and
        // offers quick start.
        Start();
        // QuickStart reseeds Random so that the quick start's random stage pick lands on the race
        // scene.
        QuickStart(RaceScene.Path);
        Assert.True(Host.RunUntil(() => GameManager.ins is GameManager_2dSideScrollerRacing && GameManager.ins.localCtrl, 30));
        Host.Step();
        // The cast holds only while the race's local controllable is a RideCar; any other type
        // throws and fails the test.
        return (RideCar)GameManager.ins.localCtrl;
    }

    /// <summary>
    /// Inspector.Get looks the private field up by its name, so renaming txt_waitingState breaks
    /// this property.
    /// </summary>
    static string WaitingText => ((UnityEngine.UI.Text)Inspector.Get(UiWaiting.ins, "txt_waitingState")).text;

    // Another rider at the next slot: the master's scene-owned ride.
    static Controllable AddRider() => UiWaiting.ins.AddToWaitingList(User.ins.s.pawnSs[0].rideSs[0], true);

    [Fact]
    public void TheWaitingRoomPutsEachRideAtTheNextSlotAndCountsDownToTheMastersStartButton()
    {
        var ride = EnterRace();
        Assert.True(Shows("Hill race") && ride.isLocal && ride.pView.isMine);
        Assert.Equal(GameManager.State.Waiting, GameManager.ins.state);
        // The local ride takes slot 0, and each rider added after it takes the next index.
        Assert.Equal(0, ride.startingIdx);
        var other = AddRider();
        Assert.Equal(1, other.startingIdx);
        Assert.True(Vector3.Distance(new Vector3(0, 0, -3), other.tr.position - ride.tr.position) < 0.01f);   // the next slot: the next lane
        // The countdown reads 8 here and 5 three seconds later, so it drops by one each second.
        // The button should therefore show within about 7 more seconds.
        Assert.True(Host.RunUntil(() => WaitingText == "Waiting opponents... You can start game in 8", 5));
        Assert.False(Player.Click("Start"));                       // too early: the button is not there yet
        Host.RunSeconds(3);
        Assert.Equal("Waiting opponents... You can start game in 5", WaitingText);
        Assert.True(Host.RunUntil(() => Shows("You are room manager. press start when ready."), 7));
        Assert.True(Player.Click("Start"));
        // Zero means nothing was logged as an error during the whole run.
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void TheMastersStartClosesTheRoomAndEveryRiderPlaysWithTheRankingShown()
    {
        var ride = EnterRace();
        AddRider();
        // The wait covers the whole countdown before the master's Start button appears.
        Assert.True(Host.RunUntil(() => Shows("Start"), 15));
        Do(Player.Click("Start"));
        Assert.False(PhotonNetwork.room.IsOpen);
        Assert.Equal(GameManager.State.Playing, GameManager.ins.state);
        // Both the component and its uiRoot must be off; disabling only one would leave the
        // waiting UI visible or running.
        Assert.False(UiWaiting.ins.enabled || ((Transform)Inspector.Get(UiWaiting.ins, "uiRoot")).gameObject.activeSelf);
        Assert.Equal(2, GameManager.ins.GetExposedCtrls().Count);
        Assert.Contains(ride, GameManager.ins.GetExposedCtrls());
        Assert.True(Shows("Jay"));
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void TheRiderPassingTheFinishRegistersItsTimeOnceTheRecordListShowsItAndTheRideStopsAtTheTracksEnd()
    {
        var ride = EnterRace();
        Assert.True(Host.RunUntil(() => Shows("Start"), 15));
        // No rider is added here, so the only record comes from the local ride.
        Host.RunSeconds(2);                                                     // the master waits a while first
        Do(Player.Click("Start"));
        // This is taken after Do's click and step, which is why the record is allowed 0.1 s either
        // way.
        float start = Time.time;
        // Full throttle stays on for the rest of the test.
        Input.SetAxis("Vertical", 1);
        Assert.True(Host.RunUntil(() => GameManager.ins.records.Count > 0, 15));
        var r = GameManager.ins.records[0];
        Assert.Equal(PhotonNetwork.player.ID, r.ownerPId);
        Assert.InRange(r.record, Time.time - start - 0.1f, Time.time - start + 0.1f);   // its time since the start
        Assert.True(ride.tr.position.x >= 900);
        Host.RunSeconds(3);
        // A record row is the rank, the nick, two spaces, the time from ToMinuteAndSecond, and a
        // newline.
        Assert.True(Shows("1. Jay  " + JMethod.ToMinuteAndSecond(r.record) + "\n"));
        Assert.Single(GameManager.ins.records);                                 // once
        Assert.InRange(ride.tr.position.x, 980, 990);                           // against the wall at the track's end
        Assert.InRange(ride.tr.position.y, 0, 1);
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void TheLocalRideIsDrivenAndTheRankingOrdersTheRidersByHowFarTheyAre()
    {
        var ride = EnterRace();
        var other = AddRider();
        var third = AddRider();
        Assert.True(Host.RunUntil(() => Shows("Start"), 15));
        Do(Player.Click("Start"));
        // The children of liRoot are the ranking rows, with the leader first.
        var rows = (Transform)Inspector.Get(UiRaceRankingMini.ins, "liRoot");
        string Row(int i) => rows.GetChild(i).Find("txt_name").GetComponent<UnityEngine.UI.Text>().text;
        string First() => Row(0);
        Input.SetAxis("Vertical", -1);                                          // backwards: the other rider leads
        Host.RunSeconds(0.2f);
        Input.SetAxis("Vertical", 0);
        Host.RunSeconds(0.5f);
        Assert.True(ride.tr.position.x < other.tr.position.x, "the ride is at " + ride.tr.position);
        // The added rider leads, and its row shows an empty name.
        Assert.Equal("", First());
        Input.SetAxis("Vertical", 1);
        Host.RunSeconds(1);
        Input.SetAxis("Vertical", 0);
        Assert.True(ride.tr.position.x > other.tr.position.x + 5 && Mathf.Abs(ride.tr.position.z) < 0.1f, "the ride is at " + ride.tr.position);
        Host.RunSeconds(0.5f);
        Assert.Equal("Jay", First());
        // ApplyInput drives the other rides directly, because the Input axes steer only the local
        // ride.
        other.ApplyInput(Vector2.up, Vector2.zero, 0);                          // the others drive past the ride, the second rider first
        Host.RunSeconds(0.2f);
        third.ApplyInput(Vector2.up, Vector2.zero, 0);
        Assert.True(Host.RunUntil(() => third.tr.position.x > ride.tr.position.x + 1, 5));
        Host.RunSeconds(0.5f);
        // With both others ahead, Jay drops to the third row of three.
        Assert.Equal("Jay", Row(2));
        Assert.Equal(0, Host.errorCount);
    }
}
