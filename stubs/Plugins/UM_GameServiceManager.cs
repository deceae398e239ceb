// Stand-in for Stan's Assets Ultimate Mobile's game-service facade (UM_GameServiceManager,
// UM_ConnectionState, UM_Player): sign-in of the device's local player, leaderboards and
// achievements, kept in this process instead of Google Play Games / Game Center.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum UM_ConnectionState
{
    UNDEFINED,
    CONNECTED,
    DISCONNECTED,
}

public class UM_Player
{
    public string Name { get; private set; }

    public UM_Player(string name)
    {
        Name = name;
    }
}

public class UM_GameServiceManager : SA.Common.Pattern.Singleton<UM_GameServiceManager>
{
    public static event Action OnPlayerConnected;
    public static event Action OnPlayerDisconnected;

    // Best score per leaderboard id and last reported value per achievement id, for tests to read.
    public Dictionary<string, long> leaderboardScores = new Dictionary<string, long>();
    public Dictionary<string, long> achievementValues = new Dictionary<string, long>();

    private UM_ConnectionState connectionState = UM_ConnectionState.UNDEFINED;
    private UM_Player localPlayer;

    public UM_ConnectionState ConnectionSate
    {
        get { return connectionState; }
    }

    // The device's local player (env GAME_PLAYER_NAME, default "Player"). It is there signed in or
    // not, because LoginManager.EndLoginWork reads its name after offline checks and sign-outs too.
    public UM_Player player
    {
        get
        {
            if (localPlayer == null)
            {
                string name = Environment.GetEnvironmentVariable("GAME_PLAYER_NAME");
                localPlayer = new UM_Player(string.IsNullOrEmpty(name) ? "Player" : name);
            }
            return localPlayer;
        }
    }

    void Awake()
    {
        // A new manager means a new world: handlers left by objects of an earlier world go.
        OnPlayerConnected = null;
        OnPlayerDisconnected = null;
    }

    // The sign-in finishes a frame later, as a real one does: LoginManager subscribes only after
    // calling Connect.
    public void Connect()
    {
        StartCoroutine(SignIn());
    }

    public void Disconnect()
    {
        StartCoroutine(SignOut());
    }

    IEnumerator SignIn()
    {
        yield return null;

        Debug.Log("UM_GameServiceManager: signed in " + player.Name);
        connectionState = UM_ConnectionState.CONNECTED;
        if (OnPlayerConnected != null)
            OnPlayerConnected();
    }

    IEnumerator SignOut()
    {
        yield return null;

        Debug.Log("UM_GameServiceManager: signed out " + player.Name);
        connectionState = UM_ConnectionState.DISCONNECTED;
        if (OnPlayerDisconnected != null)
            OnPlayerDisconnected();
    }

    // Called by SocialManager. Scores and achievements are taken only while signed in.
    public void SubmitScore(string leaderboardId, long score)
    {
        if (connectionState != UM_ConnectionState.CONNECTED)
            return;

        long best;
        if (!leaderboardScores.TryGetValue(leaderboardId, out best) || score > best)
            leaderboardScores[leaderboardId] = score;
        Debug.Log("UM_GameServiceManager: score " + leaderboardId + " " + score);
    }

    public void ReportAchievement(string achievementId, long value)
    {
        if (connectionState != UM_ConnectionState.CONNECTED)
            return;

        achievementValues[achievementId] = value;
    }
}
