// Stand-in for the Google Play sign-in plug-in (a sign-in service, not rebuilt): Connect goes to
// CONNECTING and, the next frame, to CONNECTED as the local user, raising ActionPlayerConnected.
using System;
using UnityEngine;

namespace SA.Common.Pattern
{
    public static class Singleton<T> where T : class, new()
    {
        private static T instance;
        public static T Instance { get { return instance ?? (instance = new T()); } }
        public static bool IsDestroyed { get { return false; } }
    }
}

public enum GPConnectionState { STATE_UNCONFIGURED, STATE_DISCONNECTED, STATE_CONNECTING, STATE_CONNECTED }

public class GooglePlayConnection
{
    public static event Action ActionPlayerConnected;
    public static event Action ActionPlayerDisconnected;
    public static GPConnectionState State = GPConnectionState.STATE_DISCONNECTED;

    public void Connect()
    {
        if (State != GPConnectionState.STATE_DISCONNECTED) return;
        State = GPConnectionState.STATE_CONNECTING;
        Engine.Post(() =>
        {
            State = GPConnectionState.STATE_CONNECTED;
            GooglePlayManager.Instance.currentAccount = Environment.UserName;
            if (ActionPlayerConnected != null) ActionPlayerConnected();
        });
    }

    /// <summary>Stand-in only: signed out, with no subscribers.</summary>
    public static void Reset()
    {
        State = GPConnectionState.STATE_DISCONNECTED;
        ActionPlayerConnected = null;
        ActionPlayerDisconnected = null;
        GooglePlayManager.Instance.currentAccount = null;
    }
}

public class GooglePlayManager
{
    public static readonly GooglePlayManager Instance = new GooglePlayManager();
    public string currentAccount;
}
