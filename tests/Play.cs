using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

// Starts the game as a player would: a fresh world, its own saved progress, the title scene.
public static class Play
{
    public static string Start(string nick = "Jay")
    {
        var prefs = Fresh();
        // A null nick leaves no saved progress at all.
        if (nick != null) PlayerPrefs.SetString("csd", "{\"lv\":1,\"nick\":\"" + nick + "\"}");
        Title();
        return prefs;
    }

    // A fresh world with its own saved-progress file and the example's scenes registered; returns the file.
    // Unity's Random is seeded the same each time, so a test's run repeats.
    public static string Fresh()
    {
        Host.Reset();
        Random.InitState(1);
        // A new GUID per call, so no two tests share saved progress.
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid() + ".json");
        Scenes.Register();
        return PlayerPrefs.path;
    }

    // The title scene loaded and run until its popups are up.
    public static void Title() { Host.LoadScene(Scenes.Start); Host.RunSeconds(2); }

    public static bool Shows(string text) => Player.Texts().Contains(text);
    /// <summary>
    /// The action must have found its target; then one frame runs.
    /// </summary>
    public static void Do(bool done) { Assert.True(done); Host.Step(); }

    // Quick start picks a random one of App.stagePaths: Unity's Random is seeded so that it picks this one.
    public static void QuickStart(string stagePath)
    {
        // The stage path must be in App.ins.stagePaths: an index of -1 is never drawn and the loop
        // would not end.
        int idx = System.Array.IndexOf(App.ins.stagePaths, stagePath), seed = 0;
        // The smallest seed from 1 whose first draw picks idx.
        do Random.InitState(++seed); while (Random.Range(0, App.ins.stagePaths.Length) != idx);
        // Reseeded so Quick start's own draw repeats that first pick.
        Random.InitState(seed);
        Do(Player.Click("Quick start"));
    }

    // From the title's mode popup into the match, until the local pawn has spawned.
    public static PawnHuman EnterMatch(string mode)
    {
        Do(Player.Click(mode));
        // The first button thing being there marks the spawn as complete.
        Assert.True(Host.RunUntil(() => GameManager.ins && GameManager.ins.localCtrl && GameManager.ins.localCtrl.btnThings[0], 30));
        return (PawnHuman)GameManager.ins.localCtrl;
    }
}
