using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using static Play;

// The Death match stage's ride park.
public static class RidePark
{
    /// <summary>
    /// Find looks only among the stage's children. If the name is missing, GetComponent throws
    /// NullReferenceException.
    /// </summary>
    public static T Ride<T>(string name) where T : Component => Stage.ins.transform.Find(name).GetComponent<T>();

    // In the Death match the pawn walks up to a ride's seat (or a chair) and presses Interact: Board sends Rpc_rideIn.
    public static void Board(PawnHuman pawn, Component ride, Vector3? at = null)
    {
        // Without an explicit spot the pawn stands 1.5 units along -x from the ride. Zeroing
        // velocity keeps it on that spot while the test waits for the prompt.
        pawn.rg.position = at ?? ride.transform.position + new Vector3(-1.5f, 0, 0);
        pawn.rg.velocity = Vector3.zero;
        // The test fails after 2 s if Interact never shows, rather than clicking a button that is
        // absent.
        Assert.True(Host.RunUntil(() => Shows("Interact"), 2));
        Do(Example.Player.Click("Interact"));
        // The 0.2 s gives the ride-in time to apply before callers check rider.
        Host.RunSeconds(0.2f);
    }

    // The flight hangs nose down over the floor's south edge: boarded from the edge, it drops and gathers speed.
    public static RideFlight BoardFlight(PawnHuman pawn)
    {
        var flight = Ride<RideFlight>("Flight");
        Board(pawn, flight, new Vector3(Rides.FlightPos.x, 0, -98.6f));
        return flight;
    }

    // Boost held through the dive, then the stick pulls it up into a climb (toward the drone).
    public static void DiveAndPullUp()
    {
        Assert.True(Example.Player.Press("Boost"));
        Host.RunSeconds(2);
        Input.SetAxis("Vertical", 1);
        Host.RunSeconds(0.7f);
        Input.SetAxis("Vertical", 0);
    }
}

// Vehicles in the match and the lobby.
public class RideTests
{

    [Fact]
    public void ThePawnBoardsTheCarDrivesItAtMostMaxSpeedAndGetsOutAtItsGetOutRoot()
    {
        Start();
        var pawn = EnterMatch("Death match");
        var car = RidePark.Ride<RideCar>("Car");
        RidePark.Board(pawn, car);
        Assert.Same(pawn, car.rider);
        Assert.False(pawn.gameObject.activeSelf);
        Assert.Same(car, UiControl.ins.GetComponentInParent<Ride>());
        Assert.True(car.enabled && Shows("Get out"));
        // Right after boarding the clip may not be set yet, so a null clip counts as the start
        // clip.
        Assert.Equal("car_engineStart", car.aSource.clip == null ? "car_engineStart" : car.aSource.clip.name);
        Host.RunSeconds(1.2f);
        // By 1.2 s the looping engine clip has replaced the start clip.
        Assert.True(car.aSource.isPlaying && car.aSource.clip.name == "car_engineOn");

        var start = car.transform.position;
        Input.SetAxis("Vertical", 1);
        Host.RunSeconds(2);
        // Two seconds of full throttle reach the clamp. The 0.01 above 20 allows for float
        // rounding at maxSpeed.
        Assert.InRange(car.rg.velocity.z, 19f, 20.01f);         // speed clamped at maxSpeed
        Input.SetAxis("Vertical", 0);
        Input.SetAxis("Horizontal", 1);
        Host.RunSeconds(0.5f);
        Input.SetAxis("Horizontal", 0);
        Assert.True(car.transform.position.z - start.z > 20 && car.transform.eulerAngles.y > 20);

        Do(Example.Player.Click("Get out"));
        Host.Step();
        Assert.True(pawn.gameObject.activeSelf && car.rider == null && !car.enabled);
        // The pawn's x must match the car's local point (-2, 0, 0) to 1 decimal place.
        Assert.Equal(car.transform.TransformPoint(new Vector3(-2, 0, 0)).x, pawn.transform.position.x, 1);
        Assert.Same(pawn, GameManager.ins.localCtrl);
        Assert.True(UiControl.ins.enabled && Shows("Fire") && !Shows("Get out"));
        RidePark.Board(pawn, car);                              // boarded again: its camera is on again
        Assert.True(car.control.curCam.camRoot.gameObject.activeSelf);
        Assert.Equal(0, Host.errorCount);
    }
}

public class FlightTests
{
    [Fact]
    public void TheBoardedFlightLocksOnTheDroneItsGuidedMissileExplodesThereAndItDiesAtZeroHp()
    {
        Start();
        var pawn = EnterMatch("Death match");
        var flight = RidePark.BoardFlight(pawn);
        var drone = RidePark.Ride<RideFlight>("drone");
        Assert.True(Shows("Get out") && flight.enabled && flight.state == Controllable.State.Fly);

        // out of the dive the drone ahead comes into the lock-on cone and is locked on; the guided missile flies to it and
        // explodes beside it, and the explosion hurts it
        RidePark.DiveAndPullUp();
        Assert.True(Host.RunUntil(() => Shows("Locked On"), 8));
        Assert.Same(drone, LockOnMark.lockedOnActor);
        Do(Example.Player.Press("Missile"));
        Example.Player.Release("Missile");
        // Every transform is scanned for an fx_missileHit object within 12 units of the drone, for
        // up to 8 s.
        Assert.True(Host.RunUntil(() => Object.FindObjectsOfType<Transform>().Any(t => t.name.StartsWith("fx_missileHit") && Vector3.Distance(t.position, drone.transform.position) < 12), 8));
        Assert.Equal(50, drone.hp.c);

        // This cast is taken while still flying. If curCam is not a CamFlightTps, it throws
        // InvalidCastException here.
        var cam = (CamFlightTps)UiControl.ins.curCam;
        // 60 damage leaves hp at 40, so the second hit of 60 takes it past zero and into Dead.
        flight.SendMessage("OnHit", new DmgInfo { dmg = 60 });
        Host.RunSeconds(0.3f);
        Assert.True(cam.shakePos > 0 && flight.hp.c == 40);
        flight.SendMessage("OnHit", new DmgInfo { dmg = 60 });
        Host.Step();
        Assert.True(flight.state == Controllable.State.Dead && !flight.enabled && !UiControl.ins.enabled);
        Host.RunSeconds(10);                                     // it spins down and blows up
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void TheParkFlightDropsOffTheEdgeGathersSpeedPullsUpClimbsAndTurnsByTheStick()
    {
        Start();
        var flight = RidePark.BoardFlight(EnterMatch("Death match"));
        RidePark.DiveAndPullUp();
        Assert.True(flight.relVel.z > 10 && flight.accelForce > 150);      // the dive and Boost got it going
        Host.RunSeconds(2);
        var y = flight.transform.position.y;
        Host.RunSeconds(2);
        // Across these 2 s the height must rise more than 5 units.
        Assert.True(flight.transform.position.y > y + 5);                  // climbing
        Input.SetAxis("Horizontal", 1);
        Host.RunSeconds(0.3f);
        Input.SetAxis("Horizontal", 0);
        // The flight heads south, at 180 degrees, so a right turn adds degrees and lands it
        // between 200 and 300.
        Assert.InRange(flight.transform.eulerAngles.y, 200f, 300f);        // it headed south (180): turned right
        Do(Example.Player.Click("Evade"));
        Assert.Equal(Controllable.State.Evade, flight.state);
        Assert.Equal(0, Host.errorCount);
    }

    // Boarded by the player's pawn, the park flight does what the player's own flight does; left, it stops.
    [Fact]
    public void TheBoardedParkFlightShowsItsHudHeatsItsGunReloadsItsMissilesAndStopsWhenLeft()
    {
        Start();
        var flight = RidePark.BoardFlight(EnterMatch("Death match"));
        Host.RunSeconds(0.5f);
        Assert.True(flight.isLocal && float.Parse(flight.hud.txt_speed.text) > 0);
        Do(Example.Player.Click("btn_shortcut3"));                          // empty in the flight: the pawn's grenade is not used
        Assert.True(Example.Player.Press("Fire"));
        Assert.True(Host.RunUntil(() => CrossHair.ins.txt_ammo.text == "H", 5));
        Example.Player.Release("Fire");
        for (int i = 0; i < 3; i++) { Do(Example.Player.Press("Missile")); Example.Player.Release("Missile"); }
        // Two missiles empty the magazine, so the loop's third press is refused.
        Assert.Equal(2, Object.FindObjectsOfType<Missile>().Count(m => m.gameObject.activeSelf));   // the third refused: reloading
        Assert.Equal("R", CrossHair.ins.txt_ammo.text);

        Do(Example.Player.Click("Get out"));
        // The speed text is taken at the moment of getting out. If it is unchanged 3 s later, the
        // HUD has stopped updating.
        var speed = flight.hud.txt_speed.text;
        Host.RunSeconds(3);
        // Ammo text never reaching "2" means the empty magazine did not reload once the flight was
        // left.
        Assert.True(!flight.isLocal && flight.hud.txt_speed.text == speed && CrossHair.ins.txt_ammo.text != "2");   // no HUD, no reload
        Assert.Equal(0, Host.errorCount);
    }
}

public class LobbyTests
{
    // The lobby stage, as the title's stage select goes on to it: SceneControl takes the stage and changes to its scene.
    static void EnterLobby()
    {
        Start();
        // If there is no Lobby stage, Find returns null and the sceneName read throws.
        SceneControl.ins.stage = SceneControl.ins.stageInfos.Find(x => x.mode == Stage.Mode.Lobby);
        SceneControl.ins.ChangeScene(SceneControl.ins.stage.sceneName);
        Assert.True(Host.RunUntil(() => GameManager.ins && GameManager.ins.localCtrl, 30));
    }

    [Fact]
    public void TheLobbyShowsTheFirstRideCyclesThemAndOpensTheRideDetail()
    {
        EnterLobby();
        var lm = Object.FindObjectOfType<LobbyManager>();
        Assert.Equal("Car", lm.selectedRide.fullName.en);
        Assert.Same(lm.selectedRide, User.ins.ride);
        var car = lm.selectedRide;
        // Prev on the first ride leaves the selection as it is, without wrapping; Next on the last
        // behaves the same way.
        Do(Example.Player.Click("Prev ride"));                  // already the first
        Assert.Same(car, lm.selectedRide);
        Do(Example.Player.Click("Next ride"));
        Assert.Equal("Flight", lm.selectedRide.fullName.en);
        Assert.False(car.gameObject.activeSelf);
        Host.RunSeconds(1);
        Assert.Equal(0, GameManager.ins.localCtrl.transform.position.y, 1);   // the pawn stands clear of the shown ride
        Do(Example.Player.Click("Next ride"));                  // already the last
        Do(Example.Player.Click("Prev ride"));
        Assert.Same(car, lm.selectedRide);
        Assert.True(car.gameObject.activeSelf);
        Do(Example.Player.Click("Next ride"));

        Do(Example.Player.Click("Ride detail"));
        Assert.True(UiPlayer.ins.r.root.activeSelf);
        // Sorting descending fixes the order, so "Vehicle gun" comes before "Guided missile".
        Assert.Equal(new[] { "Vehicle gun", "Guided missile" }, Object.FindObjectsOfType<UiSlotItem>().Select(u => u.siS.p.fullName.en).OrderByDescending(n => n).ToArray());
        Do(Example.Player.Click("btn_closeInven"));
        foreach (var shop in new[] { "Things shop", "Rides shop", "Pawns shop", "Upgrade" }) Do(Example.Player.Click(shop));
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void TheMultiPortalListsTheStagesAndALockedOneShowsItsLock()
    {
        EnterLobby();
        Do(Example.Player.Click("Single"));                     // one stage, inside a room: nothing opens
        Assert.False(UiStageSelect.ins.isOn);
        Do(Example.Player.Click("Multi"));
        Assert.True(UiStageSelect.ins.isOn);
        var rows = Object.FindObjectsOfType<UiPortalLi>();
        Assert.Equal(3, rows.Length);
        Assert.True(Shows("Death match") && Shows("Team death match") && Shows("Battle royal") && Shows("Lv.10 ~ Lv.30") && Shows("Rooms : 0"));
        Assert.False(rows.First(r => r.stage.name == "DeathMatch").img_lock.gameObject.activeSelf);
        Assert.True(rows.First(r => r.stage.name == "BattleRoyal").img_lock.gameObject.activeSelf);   // stage 2, the pawn's stageIdx is 0
        Do(Example.Player.Click("Death match"));
        Assert.False(UiStageSelect.ins.isOn);
    }
}

public class SeatTests
{
    [Fact]
    public void ThePawnSitsOnTheTurretChairAndItsInputTurnsTheTurretsYawAndPitchRoots()
    {
        Start();
        var pawn = EnterMatch("Death match");
        var turret = RidePark.Ride<RideTurret>("turret");
        RidePark.Board(pawn, turret);
        Host.RunSeconds(1);
        // The seated pawn is parented to the chair's rootOnSit, and the position check below
        // confirms it stays there.
        Assert.Same(turret.GetComponentInChildren<Chair>().rootOnSit, pawn.transform.parent);
        Assert.False(pawn.enabled || UiControl.ins.enabled);
        // While seated, the pawn and the turret share one control.
        Assert.Same(pawn.control, turret.control);
        Input.SetKey(KeyCode.Space, true);                      // seated, Space does not lift the pawn off the seat
        Host.Step();
        Input.SetKey(KeyCode.Space, false);
        Host.RunSeconds(1);

        Input.SetAxis("Horizontal", 1);
        Host.RunSeconds(0.5f);
        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Vertical", 1);
        Host.RunSeconds(0.3f);
        Input.SetAxis("Vertical", 0);
        // Half a second at 100 degrees a second is 50 degrees of yaw. The range 20 to 60 leaves
        // room for the stick to ramp up and down.
        Assert.InRange(turret.yAxisRoot.localEulerAngles.y, 20f, 60f);       // 100 degrees a second of stick
        // Local euler angles read 0 to 360, so 300 to 345 is a tilt of -60 to -15 degrees, with
        // the barrel tipped down.
        Assert.InRange(turret.xAxisRoot.localEulerAngles.x, 300f, 345f);     // pushed forward: the barrel tips down
        Assert.True(pawn.transform.position == turret.GetComponentInChildren<Chair>().rootOnSit.position);
        Assert.Equal(0, Host.errorCount);
    }
}

public class HovercraftTests
{
    // The hovercrafts are owned from the first start: picked by the title's Character, the next start's match spawns it as
    // the local pawn, which takes its own control.
    [Theory]
    [InlineData("Hovercraft Lv.1", Rides.HoverPath)]
    [InlineData("HovercraftSpider Lv.1", Rides.SpiderPath)]
    public void TheHovercraftHoversThrustsAndSteersAndItsCockpitCamLeansIntoTheTurn(string pick, string path)
    {
        var prefs = Start();
        Do(Example.Player.Click("Character"));
        Do(Example.Player.Click(pick));
        // Reset clears the world. Pointing PlayerPrefs back at the same file keeps the saved pick,
        // and the scenes must be registered again before Title.
        Host.Reset();                                           // the next start, with the saved choice
        PlayerPrefs.path = prefs;
        Scenes.Register();
        Title();
        Do(Example.Player.Click("Death match"));
        Assert.True(Host.RunUntil(() => GameManager.ins && GameManager.ins.localCtrl, 30));
        var h = (Pawn)GameManager.ins.localCtrl;
        Assert.Equal(path, h.s.path);
        Host.RunSeconds(2);
        Assert.InRange(h.transform.position.y, 0.3f, 4f);                     // held above the ground
        var start = h.transform.position;
        Input.SetAxis("Vertical", 1);
        Input.SetAxis("Horizontal", 1);
        Host.RunSeconds(1);
        var cam = h.GetComponentInChildren<Camera>().transform.parent;
        Assert.InRange(cam.localEulerAngles.z, 5f, 31f);
        Input.SetAxis("Vertical", 0);
        Input.SetAxis("Horizontal", 0);
        // This is checked right after the axes are zeroed, before any frame has run, so it still
        // measures the second of thrust and turn.
        Assert.True(Vector3.Distance(start, h.transform.position) > 1f && h.transform.eulerAngles.y > 5f);
        Host.RunSeconds(2);
        var heading = h.transform.eulerAngles.y;
        Host.RunSeconds(1);
        // DeltaAngle takes the wrap into account, so headings of 359 and 1 count as 2 degrees
        // apart rather than 358.
        Assert.InRange(Mathf.DeltaAngle(heading, h.transform.eulerAngles.y), -3f, 3f);   // the stick let go, it stops turning
        Assert.Equal(0, Host.errorCount);
    }
}

public class OwnFlightTests
{
    // The player's own flight (spawned by this client, so local): its HUD, the heat of its gun and its missile reload.
    [Fact]
    public void TheOwnFlightsHudShowsSpeedAndAccelItsGunOverheatsAndItsMissilesReload()
    {
        Start();
        // This is set before the match starts so that the local pawn spawns as the flight.
        User.ins.s.pawnSs[0].path = Rides.FlightPath;
        Do(Example.Player.Click("Death match"));
        Assert.True(Host.RunUntil(() => GameManager.ins && GameManager.ins.localCtrl, 30));
        var flight = (RideFlight)GameManager.ins.localCtrl;
        Host.RunSeconds(0.5f);
        Assert.True(flight.isLocal && flight.control.enabled && flight.hud.txt_speed.text == "0");

        Assert.True(Example.Player.Press("Accel"));
        Host.RunSeconds(1);
        Example.Player.Release("Accel");
        // One second of Accel reads between 8 and 11 on the HUD.
        Assert.InRange(float.Parse(flight.hud.txt_accel.text), 8, 11);
        Assert.True(Example.Player.Press("Boost"));
        Host.RunSeconds(0.5f);
        Example.Player.Release("Boost");
        Assert.True(float.Parse(flight.hud.txt_accel.text) >= 25);

        Assert.True(Example.Player.Press("Fire"));                   // let go and pressed again at once: one stream of fire
        Host.Step();
        Example.Player.Release("Fire");
        Example.Player.Press("Fire");
        Host.RunSeconds(1.2f);
        // After 1.2 s of firing the gun is still heating and has not yet overheated.
        Assert.NotEqual("H", CrossHair.ins.txt_ammo.text);           // heats while held, overheats ("H"), cools down
        Assert.True(Host.RunUntil(() => CrossHair.ins.txt_ammo.text == "H", 5));
        Example.Player.Release("Fire");
        Assert.True(Host.RunUntil(() => CrossHair.ins.txt_ammo.text == "", 3));

        for (int i = 0; i < 2; i++) { Do(Example.Player.Press("Missile")); Example.Player.Release("Missile"); }
        Assert.True(Host.RunUntil(() => CrossHair.ins.txt_ammo.text == "R", 1));    // the 2-missile magazine is empty
        Do(Example.Player.Press("Missile"));                                       // refused while reloading
        Assert.Equal(2, Object.FindObjectsOfType<Missile>().Count(m => m.gameObject.activeSelf));
        // The reload must finish within 3 s and restore 2 missiles.
        Assert.True(Host.RunUntil(() => CrossHair.ins.txt_ammo.text == "2", 3));
        Assert.Equal(0, Host.errorCount);
    }
}
