/*
 * Checks the title scene's first start, its saved-progress start, and its mode buttons, each
 * leading to a match room. xUnit builds a new instance for every test, so each test gets a fresh
 * world and its own progress file; Dispose deletes that file. The local Start hides Play.Start and
 * writes no progress, which lets each test choose whether a nickname exists before the title
 * loads. InMatchRoom waits up to 20 s for a joined room whose stage has the mode, then checks the
 * active scene and the room's "mode" property.
 */
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using static Play;

// The start: the title scene, the nickname, saved progress.
public class TitleTests : System.IDisposable
{
    readonly string prefs = Play.Fresh();

    public void Dispose() => File.Delete(prefs);

    static void Start() => Play.Title();
    static void SavedNick() => PlayerPrefs.SetString("csd", "{\"lv\":1,\"nick\":\"Jay\"}");
    static bool InMatchRoom(Stage.Mode mode) => Host.RunUntil(() => PhotonNetwork.inRoom && Stage.ins != null && Stage.ins.mode == mode, 20)
        && Host.activeScene == MatchScene.Name && (int)PhotonNetwork.room.CustomProperties["mode"] == (int)mode;

    [Fact]
    public void FirstStartIsOfflineWithTitleMusicAndAsksForANickname()
    {
        Start();
        // Internet reachability is left unset here, and the title stays offline.
        Assert.True(PhotonNetwork.offlineMode);
        Assert.True(Shows("Offline mode") && Shows("Battle Royale") && Shows("Ver.1"));
        Assert.True(SceneControl.ins.r.aSources_bgm[0].isPlaying);
        Assert.Equal("bgm_title", SceneControl.ins.r.aSources_bgm[0].clip.name);
        Assert.True(Shows("Nickname please"));
    }

    [Fact]
    public void ANicknameTooShortIsRefusedAGoodOneIsConfirmedSavedAndShown()
    {
        Start();
        // A single character is refused, and the nickname popup stays up.
        Do(Player.Type("a"));
        Do(Player.Click("OK"));
        Assert.True(Shows("Please type over 2 characters."));
        Assert.True(Shows("Nickname please"));

        Do(Player.Type("Jay"));
        Do(Player.Click("OK"));
        Assert.True(Shows("Confirm 'Jay' as a nickname?"));
        Do(Player.Click("Yes"));
        Do(Player.Click("OK"));
        // Progress is saved as JSON under the key "csd".
        Assert.Contains("\"nick\":\"Jay\"", PlayerPrefs.GetString("csd"));
        Assert.True(Shows("Jay") && Shows("Lv.1"));
        Assert.True(Shows("Select a game mode.") && Shows("Team death match") && Shows("Death match"));
    }

    [Fact]
    public void SavedProgressComesBackAndNoNicknameIsAsked()
    {
        // This is written before the title loads; a gold value of 250.0 shows as "250G".
        PlayerPrefs.SetString("csd", "{\"lv\":3,\"nick\":\"Kim\",\"gold\":250.0}");
        Start();
        Assert.True(Shows("Kim") && Shows("Lv.3") && Shows("250G"));
        Assert.False(Shows("Nickname please"));
        Assert.True(Shows("Select a game mode."));
    }

    [Fact]
    public void AGameModeGoesToItsStageSceneWhoseGameManagerMakesTheOfflineRoom()
    {
        SavedNick();
        Start();
        Do(Player.Click("Death match"));
        Assert.True(InMatchRoom(Stage.Mode.DeathMatch));
        Assert.True(PhotonNetwork.offlineMode);
        Assert.Equal(MatchScene.DeathMatch, Stage.ins.path);
        // The stage's music plays on SceneControl.aSources[0], not on the title's aSources_bgm.
        Assert.Equal("bgm_DeathMatch", SceneControl.ins.aSources[0].clip.name);
    }

    [Fact]
    public void TheTutorialDisconnectsAndPlaysItsStageOffline()
    {
        SavedNick();
        Start();
        Do(Player.Click("Tutorial"));
        Assert.True(InMatchRoom(Stage.Mode.Tutorial));
        Assert.True(PhotonNetwork.offlineMode);
        Assert.Equal("Tutorial", (string)PhotonNetwork.room.CustomProperties["stage"]);
    }

    [Fact]
    public void OnlineTheLobbyIsJoinedAndWithNoRoomFoundOneIsCreated()
    {
        // This must be set before Start, for the title to connect and join the lobby.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        SavedNick();
        Start();
        Assert.False(PhotonNetwork.offlineMode);
        Assert.True(PhotonNetwork.insideLobby);
        Assert.Contains(Player.Texts(), t => t.StartsWith("Connected : "));
        Do(Player.Click("Team death match"));
        // Four seconds after the click the title scene is still active. The match scene follows
        // only once the created room is joined, which InMatchRoom waits for.
        Host.RunSeconds(4);
        Assert.Equal(TitleScene.Name, Host.activeScene);
        Assert.True(InMatchRoom(Stage.Mode.TeamDeathMatch));
        Assert.False(PhotonNetwork.offlineMode);
        // The created room appears in the room list with its "stage" property.
        Assert.Contains(PhotonNetwork.GetRoomList(), r => (string)r.CustomProperties["stage"] == "TeamDeathMatch");
    }
}
