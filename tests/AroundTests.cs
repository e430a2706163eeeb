/*
 * Drives the screens around a match as a player would: each test starts from Fresh or Start,
 * clicks by visible text, advances host time and checks what is shown, the PlayerPrefs save
 * strings and the live singletons. Rich and raw csd strings set the starting level and gold, and
 * Saved rereads the userS entry. The billing test swaps the shared Host.onLog handler and puts it
 * back.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

// Around the match: the skin shop, the character change, stage select, preferences, chat, leaderboard, ads, billing.
public class AroundTests
{
    /// <summary>
    /// Writes a csd save with level 1, nickname Jay and the given gold after Fresh() and before
    /// Title(). The gold is joined in as text, so Rich(250) writes "gold":250.
    /// </summary>
    static void Rich(float gold)
    {
        Fresh();
        PlayerPrefs.SetString("csd", "{\"lv\":1,\"nick\":\"Jay\",\"gold\":" + gold + "}");
        Title();
    }
    /// <summary>
    /// Passes the bool from Example.Player.Click to Do. Where a click must fail, as on the locked
    /// stage row, the tests call Example.Player.Click directly and assert false.
    /// </summary>
    static void Click(string what) => Do(Example.Player.Click(what));
    /// <summary>
    /// Read anew on each use, so every check sees the userS entry as it stands after the last
    /// action.
    /// </summary>
    static string Saved => PlayerPrefs.GetString("userS");

    [Fact]
    public void TheSkinShopSpinsThePawnSellsASkinForGoldRefusesOneTooDearAndAppliesTheBoughtOne()
    {
        // Gold traced: 250 at start, then 100 for the second skin leaves 150. The third skin costs
        // 300 and is refused, so 150 is kept. The save must end at 150, and the first pawn's
        // applied list must hold only skin index 1.
        Rich(250);
        Click("Skins");
        var preview = Object.FindObjectOfType<PawnHuman>();
        var rot = preview.transform.rotation;
        Host.RunSeconds(0.5f);
        Assert.NotEqual(rot, preview.transform.rotation);            // spinning
        Assert.False(preview.shieldBoxCol.gameObject.activeSelf);    // not guarding: its shield off
        Assert.True(Shows("Applied"));
        Click("Next");
        Assert.True(Shows("Buy") && Shows("100"));
        Click("Buy");
        Assert.True(Shows("150G") && Shows("Apply"));
        Click("Next");
        Click("Buy");                                                // 300 for 150 gold
        Assert.True(Shows("Not enough gold") && Shows("150G"));
        Click("Prev");
        Click("Apply");
        Assert.True(Shows("Applied"));
        var lod0 = preview.GetComponentsInChildren<SkinnedMeshRenderer>().First(r => r.name == "mesh_lod0");
        Assert.Equal("human_desert", lod0.materials[0].name);
        Assert.Contains("\"gold\":150.0", PlayerPrefs.GetString("csd"));
        Assert.Equal(new List<int> { 1 }, User.ins.s.pawnSs[0].appliedSkins);
        Click("Close");
        // A destroyed UnityEngine.Object converts to false, so this shows that Close removed the
        // preview pawn rather than hiding it.
        Assert.False(preview);
    }

    [Fact]
    public void TheCharacterChangeMovesTheChosenOwnedPawnToTheFrontAndSavesItAndTheGameModesStay()
    {
        Start();
        Click("Character");
        Assert.True(Shows("Player Lv.1") && Shows("Scout Lv.3"));
        Click("Scout Lv.3");
        Assert.Equal("Scout", User.ins.s.pawnSs[0].name);
        // Comparing positions in the saved userS text checks that the new order reached the save,
        // not only User.ins in memory.
        Assert.True(Saved.IndexOf("Scout") < Saved.IndexOf("Player"));
        Click("Character");
        Click("Player Lv.1");
        Assert.Equal("Player", User.ins.s.pawnSs[0].name);
        Assert.False(Shows("Scout Lv.3"));
        EnterMatch("Death match");
    }

    [Fact]
    public void TheStageListShowsLevelsAndLocksALockedStageIsNotEnteredAnOpenOneIs()
    {
        Fresh();
        PlayerPrefs.SetString("csd", "{\"lv\":1,\"nick\":\"Jay\"}");
        Host.LoadScene(TitleExtras.StagesTitle);
        Host.RunSeconds(2);
        Assert.True(Shows("Death match") && Shows("Lv.1 ~ Lv.10") && Shows("Lv.10 ~ Lv.30") && Shows("Rooms : 0"));
        // ToDictionary throws if two rows share a stage name. Each row maps to whether its lock
        // image is active.
        var locks = Object.FindObjectsOfType<UiPortalLi>().ToDictionary(l => l.stage.name, l => l.img_lock.gameObject.activeSelf);
        Assert.True(locks["BattleRoyal"] && locks["TeamDeathMatch"] && !locks["DeathMatch"] && !locks["Tutorial"]);
        Assert.False(Example.Player.Click("Battle royal"));          // the lock lies over the row
        Click("Death match");
        // Joining is awaited for up to 20 seconds of host time, until both the Photon room and the
        // stage singleton exist.
        Assert.True(Host.RunUntil(() => PhotonNetwork.inRoom && Stage.ins != null, 20));
        Assert.Equal(MatchScene.DeathMatch, Stage.ins.path);
    }

    [Fact]
    public void PreferencesOpenWithTheSavedValuesAreSavedOnOkAndTheMatchInputFollowsThem()
    {
        Start();
        Click("Preferences");
        Assert.Equal(0.5f, Object.FindObjectsOfType<Slider>().First(s => s.name == "slider_MoveSense").value);
        Assert.True(Example.Player.Slide("slider_MoveSense", 0.8f) && Example.Player.Slide("slider_LookSense", 0.3f));
        Click("Save");
        // This checks the raw saved text. Whether the values reach the match input is checked
        // after entering the match.
        Assert.Contains("\"MoveSense\":0.8", Saved);
        Assert.False(Shows("Save"));
        EnterMatch("Death match");
        Assert.Equal(0.8f, UiControl.ins.curInput.moveSensitivity);
        Assert.Equal(0.3f, UiControl.ins.curInput.lookSensitivity);
    }

    [Fact]
    public void TheChatKeepsItsLastRowsWithTheNicknameAndTheTraderChatters()
    {
        Start();
        EnterMatch("Death match");
        foreach (var m in new[] { "m1", "m2", "m3", "m4", "m5", "m6" }) Do(Example.Player.Type(m));
        // Six messages but only five rows: m1 is dropped, so the oldest row kept is m2, written
        // after the nickname in a colour tag.
        var lines = Host.Find<Text>("txt_chat").text.Split('\n');
        Assert.Equal(5, lines.Length);
        Assert.Contains("Jay</color> : ", lines[0]);
        Assert.Contains("m2", lines[0]);
        // Waits up to 20 seconds for a row from the chatter named Trader, with nothing typed by
        // the test.
        Assert.True(Host.RunUntil(() => Host.Find<Text>("txt_chat").text.Contains("Trader</color> : "), 20));
    }

    [Fact]
    public void TheLeaderboardFromTheTitleAndTheScoreboardSaysGooglePlayIsNotConnected()
    {
        Start();
        Click("Ranking");
        Assert.True(Shows("Google play service not connected."));
        EnterMatch("Death match");
        // Escape is held for one Step and then released, a single press. After it, the Ranking
        // button must be clickable in the match.
        Input.SetKey(KeyCode.Escape, true);
        Host.Step();
        Input.SetKey(KeyCode.Escape, false);
        Click("Ranking");
        Assert.True(Shows("Google play service not connected."));
    }

    [Fact]
    public void TheRewardOfferEndsThroughTheFailedVideoInTheBoostsNoCancelsAndTheFullScreenAdHidesItsOverlay()
    {
        Start();
        Assert.NotNull(App.googleBanner);
        var ad = AdRewardManager.ins;
        int done = 0, cancelled = 0;
        ad.TryGetReward(() => done++, () => cancelled++);
        Host.Step();
        Assert.Contains(Example.Player.Texts(), t => t.StartsWith("After watching AD") && t.Contains("gold : 150%"));
        Click("Yes");
        Assert.True(Host.RunUntil(() => done == 1, 2));
        Assert.True(Shows("Buff applied."));
        Assert.Equal(1.5f, ad.goldBoost);
        Assert.Equal(1.2f, ad.statBoosts[StatType.Hp]);
        ad.RemoveReward();
        Assert.Equal(1f, ad.goldBoost);
        Assert.Empty(ad.statBoosts);

        ad.TryGetReward(() => done++, () => cancelled++);
        Host.Step();
        Click("No");
        // All three are checked at once: the No keeps done at 1 from the first offer, adds one
        // cancel, and leaves rewardCnt at 0.
        Assert.Equal((1, 1, 0), (done, cancelled, ad.rewardCnt));

        App.ins.ShowFullScreenAd();
        Assert.True(SceneControl.ins.r.go_loadingUiMini.activeSelf);
        Assert.True(Host.RunUntil(() => !SceneControl.ins.r.go_loadingUiMini.activeSelf, 3));
    }

    [Fact]
    public void AFullScreenAdWithUnityAdsNotInitializedGivesUpAndHidesItsOverlay()
    {
        Fresh();
        Host.LoadScene(Scenes.Start);
        Inspector.Set(App.ins, "unityAdsGameId", "");                      // an app without a Unity Ads game id
        Host.RunSeconds(2);
        int seed = 0;
        // The loop picks the first seed whose first draw is above 0.3. For example, if seed 1
        // draws 0.2 and seed 2 draws 0.7, it stops at 2. Reseeding then replays that draw for the
        // next Random call.
        do Random.InitState(++seed); while (Random.Range(0f, 1f) <= 0.3f);  // the Unity ad, not AdMob's interstitial
        Random.InitState(seed);
        App.ins.ShowFullScreenAd();
        Assert.True(Host.RunUntil(() => !SceneControl.ins.r.go_loadingUiMini.activeSelf, 6));
        Assert.Equal(0, Host.errorCount);
    }

    [Fact]
    public void BillingConnectsButTheStoreAnswersUnpaidAndTheGameLogsTheFailedPurchase()
    {
        var logs = new List<string>();
        var log = Host.onLog;
        // Logs are collected only during Start. The finally puts the old handler back even if
        // Start throws, so later tests keep their logging.
        Host.onLog = logs.Add;
        try { Start(); }
        finally { Host.onLog = log; }
        Assert.Contains("[Product Purchase Failed] 3 Billing service unavailable on device", logs);
        Assert.Empty(AndroidInAppPurchaseManager.Client.Inventory.Purchases);
    }
}
