using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

// The start: the title scene, the nickname, saved progress.
public class TitleTests : System.IDisposable
{
    readonly string prefs = Path.Combine(Path.GetTempPath(), "title-tests-" + System.Guid.NewGuid() + ".json");

    public TitleTests() { Host.Reset(); PlayerPrefs.path = prefs; Scenes.Register(); }
    public void Dispose() => File.Delete(prefs);

    static void Start() { Host.LoadScene(Scenes.Start); Host.RunSeconds(2); }
    static bool Shows(string text) => Player.Texts().Contains(text);
    static void Do(bool done) { Assert.True(done); Host.Step(); }

    [Fact]
    public void FirstStartIsOfflineWithTitleMusicAndAsksForANickname()
    {
        Start();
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
        Do(Player.Type("a"));
        Do(Player.Click("OK"));
        Assert.True(Shows("Please type over 2 characters."));
        Assert.True(Shows("Nickname please"));

        Do(Player.Type("Jay"));
        Do(Player.Click("OK"));
        Assert.True(Shows("Confirm 'Jay' as a nickname?"));
        Do(Player.Click("Yes"));
        Do(Player.Click("OK"));
        Assert.Contains("\"nick\":\"Jay\"", PlayerPrefs.GetString("csd"));
        Assert.True(Shows("Jay") && Shows("Lv.1"));
        Assert.True(Shows("Select a game mode.") && Shows("Team death match") && Shows("Death match"));
    }

    [Fact]
    public void SavedProgressComesBackAndNoNicknameIsAsked()
    {
        PlayerPrefs.SetString("csd", "{\"lv\":3,\"nick\":\"Kim\",\"gold\":250.0}");
        Start();
        Assert.True(Shows("Kim") && Shows("Lv.3") && Shows("250G"));
        Assert.False(Shows("Nickname please"));
        Assert.True(Shows("Select a game mode."));
    }
}
