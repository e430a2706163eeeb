// Stand-in for the Android native plugin's Google Play Games classes (Stan's Assets style; the plugin and the sign-in service
// cannot be had here): sign-in never connects and leaderboard calls answer "not connected", so the game takes its own path.
using System;
using UnityEngine;

public enum GP_ConnectionResultCode { SUCCESS = 0, SIGN_IN_FAILED = 17 }

public class GooglePlayConnectionResult
{
    public GP_ConnectionResultCode code = GP_ConnectionResultCode.SIGN_IN_FAILED;
    public bool IsSuccess => code == GP_ConnectionResultCode.SUCCESS;
}

public class GooglePlayConnection
{
    static GooglePlayConnection instance;
    public static GooglePlayConnection Instance => instance ?? (instance = new GooglePlayConnection());
    public static bool IsDestroyed => false;
    public static event Action ActionPlayerConnected;
    public static event Action ActionPlayerDisconnected;
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

    static GooglePlayConnection()
    {
        Host.OnReset(() => { instance = null; ActionPlayerConnected = null; ActionPlayerDisconnected = null; ActionConnectionResultReceived = null; });
    }

    public bool IsConnected => false;

    // There is no sign-in service here: the attempt ends, on a later frame, in a failed result.
    public void Connect() => ServiceReplies.Later(() => ActionConnectionResultReceived?.Invoke(new GooglePlayConnectionResult()));
}

public class GooglePlayResult
{
    public bool IsSucceeded { get; }
    public string Message { get; }
    internal GooglePlayResult(bool succeeded, string message) { IsSucceeded = succeeded; Message = message; }
}

public class GP_LeaderboardResult : GooglePlayResult
{
    internal GP_LeaderboardResult(bool succeeded, string message) : base(succeeded, message) { }
}

public class GooglePlayerTemplate
{
    public string name => "";
    public string playerId => "";
}

public class GooglePlayManager
{
    const string NotConnected = "Google Play Games is not connected";
    static GooglePlayManager instance;
    public static GooglePlayManager Instance => instance ?? (instance = new GooglePlayManager());
    public static bool IsDestroyed => false;
    public static event Action<GP_LeaderboardResult> ActionScoreSubmited;
    public static event Action<GooglePlayResult> ActionScoresListLoaded;
    public static event Action<GooglePlayResult> ActionLeaderboardsLoaded;

    static GooglePlayManager()
    {
        Host.OnReset(() => { instance = null; ActionScoreSubmited = null; ActionScoresListLoaded = null; ActionLeaderboardsLoaded = null; });
    }

    // Nobody is signed in: an empty player, never null, so a reader does not crash.
    public GooglePlayerTemplate player { get; } = new GooglePlayerTemplate();
    public string currentAccount => "";

    public void SubmitScore(string leaderboardId, long score) => AnswerNotConnected();
    public void ShowLeaderBoard(string leaderboardId) => AnswerNotConnected();

    static void AnswerNotConnected() => ServiceReplies.Later(() => ActionScoreSubmited?.Invoke(new GP_LeaderboardResult(false, NotConnected)));
}
