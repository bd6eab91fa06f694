using System;
using System.IO;
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a fresh player: the example's scenes and prefabs, no connection, no prefs,
/// no saves. Frames are stepped through the engine stand-in.
/// </summary>
public abstract class GameTest
{
    static GameTest() { Scenes.Register(); }

    protected GameTest()
    {
        Engine.Reset();
        PhotonNetwork.Reset();
        PlayFabClientAPI.Reset();
        GooglePlayConnection.Reset();
        PlayerPrefs.DeleteAll();
        GlobalCommand.email = null;
        GlobalSettings.sensitivity = 0.9f;
        if (Directory.Exists("Assets/SavePc")) Directory.Delete("Assets/SavePc", true);
    }

    protected static GameObject Find(string name)
    {
        // Matches the prefab name or its clone name. Ordering by whether a Text is attached puts
        // objects without one first, because false sorts before true, so a button wins over a
        // label of the same name. Gives null when nothing matches.
        return Engine.SceneObjects().Where(g => g.name == name || g.name == name + "(Clone)").OrderBy(g => g.GetComponent<Text>() != null).FirstOrDefault();
    }
    protected static T Get<T>(string name) { return Find(name).GetComponent<T>(); }
    /// <summary>
    /// A missing object counts as hidden instead of throwing.
    /// </summary>
    protected static bool Shown(string name) { GameObject go = Find(name); return go != null && go.activeInHierarchy; }
    protected static string TextOf(string name) { return Get<Text>(name).text; }
    protected static void Run(float seconds = 0.1f) { Engine.Run(seconds); }
    protected static void Click(string name)
    {
        Get<Button>(name).onClick.Invoke();
        // Runs 0.1 s after the event so its effects have frames to take hold before the test
        // checks them.
        Run();
    }
    protected static void Edit(string name, string text)
    {
        // The setter fires onValueChanged only when the text differs; onEndEdit is fired either
        // way, as a finished edit would.
        Get<InputField>(name).text = text;
        Get<InputField>(name).onEndEdit.Invoke(text);
    }
    protected static void Press(string button, float seconds = 0.02f)
    {
        UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetButtonDown(button);
        Run(seconds);
        UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetButtonUp(button);
        Run();
    }

    protected static void Menu()
    {
        Engine.LoadScene("MainMenu");
        Run();
    }

    protected static void Lobby()
    {
        Menu();
        Click("PlayButton");
    }

    protected static void Map(int mode = 0, string map = "Desert")
    {
        // Leaving first lets one test call Map again to switch mode or map.
        if (PhotonNetwork.room != null) PhotonNetwork.LeaveRoom();
        Lobby();
        var servers = Get<ServerList>("Menu");
        servers.SetMode(mode);
        servers.SetMap(map);
        Click("Create");
        Run(0.2f);
    }

    protected static PlayerManager Me { get { return Get<PlayerManager>("My Player"); } }

    protected static Room OtherRoom(string name, int max_players, string password = null)
    {
        var properties = new Hashtable { { "Map", "Gridsand" }, { "GameMode", 0 }, { "MaxProps", 5 }, { "MaxVehicles", 5 }, { "PropsCount", 0 }, { "VehiclesCount", 0 } };
        if (password != null) properties["Password"] = password;
        var options = new RoomOptions { maxPlayers = (byte)max_players, customRoomProperties = properties, customRoomPropertiesForLobby = new[] { "Map", "GameMode", "Password" } };
        return PhotonNetwork.ListRoom(name, options, "Host");
    }

    /// <summary>Spawns a prefab owned by another player in the room.</summary>
    protected static GameObject Remote(string prefab, Vector3 position, object[] data = null)
    {
        // Reuses the first non-local player and adds Bob only when there is none, so repeated
        // calls share one owner.
        PhotonPlayer other = PhotonNetwork.playerList.FirstOrDefault(p => !p.isLocal) ?? PhotonNetwork.AddRemotePlayer("Bob");
        GameObject go = PhotonNetwork.Instantiate(prefab, position, Quaternion.identity, 0, data);
        go.GetComponent<PhotonView>().ownerId = other.ID;
        return go;
    }

    protected static string Output(Action act)
    {
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        // The finally block restores the console even when act throws, so later output is not
        // swallowed by the capture.
        try { act(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    protected static object[] Stream(Action<PhotonStream> write)
    {
        // A writing stream: what write sends comes back as an array, which tests replay through a
        // reading PhotonStream(false, ...).
        var stream = new PhotonStream(true, null);
        write(stream);
        return stream.ToArray();
    }
}
