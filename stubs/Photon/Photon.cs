// Stand-in for the Photon PUN 1.x network plug-in and its cloud (a game server, not rebuilt):
// one local client and an in-process lobby. Callbacks reach every active script by name at the
// start of the next frame. Other clients are not run: ListRoom, AddRemotePlayer and
// PhotonView.ReceiveRPC (stand-in only) stand for them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object v; return TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponentInParent<PhotonView>(); } }
    }
}

public enum PhotonLogLevel { ErrorsOnly, Informational, Full }
public enum PhotonTargets { All, Others, MasterClient }

public class PunRPC : Attribute { }

public static class ErrorCode
{
    public const int GameFull = 32765;
    public const int GameDoesNotExist = 32758;
    public const int GameIdAlreadyExists = 32766;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
    public byte maxPlayers;
    public Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby;
}

public class PhotonPlayer
{
    public int ID;
    public string name;
    public bool isLocal;
    public bool isMasterClient { get { return PhotonNetwork.room != null && PhotonNetwork.room.players.FirstOrDefault() == this; } }
}

public class RoomInfo
{
    public string name { get; internal set; }
    public int maxPlayers { get; internal set; }
    public int playerCount { get { return players.Count; } }
    internal List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal Hashtable properties = new Hashtable();
    internal string[] lobby_keys = new string[0];

    public Hashtable customProperties
    {
        get
        {
            if (PhotonNetwork.room == this) return properties;
            var listed = new Hashtable();
            foreach (string key in lobby_keys.Where(k => properties.ContainsKey(k))) listed[key] = properties[key];
            return listed;
        }
    }
}

public class Room : RoomInfo
{
    internal int next_actor = 1;
    public void SetCustomProperties(Hashtable values)
    {
        foreach (var pair in values)
        {
            if (pair.Value == null) properties.Remove(pair.Key);
            else properties[pair.Key] = pair.Value;
        }
    }
}

public class PhotonMessageInfo
{
    public PhotonPlayer sender;
}

public class PhotonStream
{
    private List<object> data;
    private int read;
    public bool isWriting { get; private set; }

    /// <summary>A writing stream starts empty; a reading one reads what an owner wrote.</summary>
    public PhotonStream(bool write, object[] incoming)
    {
        isWriting = write;
        data = new List<object>(incoming ?? new object[0]);
    }
    public void SendNext(object value) { data.Add(value); }
    public object ReceiveNext() { return data[read++]; }
    public object[] ToArray() { return data.ToArray(); }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID;
    public int ownerId;
    public object[] instantiationData;

    public PhotonPlayer owner { get { return PhotonNetwork.playerList.FirstOrDefault(p => p.ID == ownerId); } }
    public bool isMine
    {
        get { return ownerId == 0 ? PhotonNetwork.isMasterClient || PhotonNetwork.room == null : ownerId == PhotonNetwork.player.ID; }
    }

    public void RPC(string method, PhotonTargets target, params object[] parameters)
    {
        // Others and, for a client that is not master, MasterClient reach no one in this stub,
        // unlike PUN, which delivers the call to the other clients or to the master; All runs the
        // method here only.
        if (target == PhotonTargets.Others || (target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient))
        {
            Debug.Log("RPC " + method + " sent to " + target + " (no other client runs here)");
            return;
        }
        ReceiveRPC(PhotonNetwork.player, method, parameters);
    }

    /// <summary>Stand-in only: an RPC from sender (another client or this one) arrives; a method
    /// that ends in PhotonMessageInfo gets the sender there.</summary>
    public void ReceiveRPC(PhotonPlayer sender, string method, params object[] parameters)
    {
        foreach (var script in gameObject.components.OfType<UnityEngine.MonoBehaviour>().ToArray())
        {
            MethodInfo m = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null || !m.IsDefined(typeof(PunRPC), true)) continue;
            object[] args = m.GetParameters().Length > parameters.Length ? parameters.Append(new PhotonMessageInfo { sender = sender }).ToArray() : parameters;
            Engine.Guard(() => m.Invoke(script, args));
        }
    }

    /// <summary>
    /// Ownership is always granted here, in the next frame, whatever the view's ownership option;
    /// in PUN, a view with fixed ownership ignores the request.
    /// </summary>
    public void RequestOwnership()
    {
        Engine.Post(() => ownerId = PhotonNetwork.player.ID);
    }
}

public static class PhotonNetwork
{
    public static PhotonLogLevel logLevel;
    public static bool connected { get; private set; }
    public static bool insideLobby { get; private set; }
    public static Room room { get; private set; }
    public static PhotonPlayer player = new PhotonPlayer { isLocal = true, name = "" };
    public static string playerName { get { return player.name; } set { player.name = value; } }
    public static bool isMasterClient { get { return player.isMasterClient; } }
    public static PhotonPlayer[] playerList { get { return room == null ? new[] { player } : room.players.ToArray(); } }
    private static List<Room> rooms = new List<Room>();
    private static int last_view_id;

    /// <summary>
    /// gameVersion is ignored in this stub; in PUN, clients of different game versions are kept
    /// apart.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connected) return true;
        connected = true;
        Engine.Post(() =>
        {
            insideLobby = true;
            Engine.Broadcast("OnJoinedLobby");
        });
        return true;
    }

    public static void Disconnect()
    {
        if (room != null) Leave();
        connected = false;
        insideLobby = false;
        Engine.Post(() => Engine.Broadcast("OnDisconnectedFromPhoton"));
    }

    public static RoomInfo[] GetRoomList() { return insideLobby ? rooms.ToArray() : new RoomInfo[0]; }

    public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby typedLobby)
    {
        if (!insideLobby || rooms.Any(r => r.name == roomName))
        {
            Engine.Post(() => Engine.Broadcast("OnPhotonCreateRoomFailed", new object[] { (short)ErrorCode.GameIdAlreadyExists, "A game with this name exists" }));
            return false;
        }
        Room created = ListRoom(roomName, options);
        Enter(created);
        Engine.Post(() => Engine.Broadcast("OnCreatedRoom"));
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        Room found = rooms.FirstOrDefault(r => r.name == roomName);
        if (!insideLobby || found == null || (found.maxPlayers > 0 && found.playerCount >= found.maxPlayers))
        {
            short code = (short)(found == null ? ErrorCode.GameDoesNotExist : ErrorCode.GameFull);
            Engine.Post(() => Engine.Broadcast("OnPhotonJoinRoomFailed", new object[] { new object[] { code, found == null ? "Game does not exist" : "Game full" } }));
            return false;
        }
        Enter(found);
        return true;
    }

    private static void Enter(Room joined)
    {
        room = joined;
        insideLobby = false;
        player.ID = joined.next_actor++;
        joined.players.Add(player);
        Engine.Post(() => Engine.Broadcast("OnJoinedRoom"));
    }

    private static void Leave()
    {
        room.players.Remove(player);
        if (room.playerCount == 0) rooms.Remove(room);
        room = null;
    }

    public static bool LeaveRoom()
    {
        if (room == null) return false;
        // The room stays until the leave completes in the next frame.
        Engine.Post(() =>
        {
            if (room == null) return;
            Leave();
            Engine.Broadcast("OnLeftRoom");
            insideLobby = connected;
            if (connected) Engine.Broadcast("OnJoinedLobby");
        });
        return true;
    }

    public static void LoadLevel(string levelName) { UnityEngine.SceneManagement.SceneManager.LoadScene(levelName); }

    /// <summary>
    /// group is ignored in this stub, unlike PUN, where it puts the object in that interest group.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        return Spawn(prefabName, position, rotation, data, player.ID);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        return isMasterClient ? Spawn(prefabName, position, rotation, data, 0) : null;
    }

    private static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, object[] data, int owner)
    {
        var prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName);
            return null;
        }
        var go = (GameObject)Engine.Clone(prefab, position, rotation, false);
        foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>(true))
        {
            view.viewID = ++last_view_id;
            view.ownerId = owner;
            view.instantiationData = data;
        }
        Engine.Awaken(go);
        return go;
    }

    public static void Destroy(GameObject target)
    {
        PhotonView view = target.GetComponent<PhotonView>();
        // A client that neither owns the view nor is master keeps the object silently in this
        // stub, where PUN logs an error.
        if (view == null || view.isMine || isMasterClient) UnityEngine.Object.Destroy(target);
    }

    /// <summary>Stand-in only: another client lists a room in the lobby, with its own players as given.</summary>
    public static Room ListRoom(string roomName, RoomOptions options, params string[] playerNames)
    {
        var listed = new Room { name = roomName, maxPlayers = options.maxPlayers };
        if (options.customRoomProperties != null) listed.SetCustomProperties(options.customRoomProperties);
        listed.lobby_keys = options.customRoomPropertiesForLobby ?? new string[0];
        foreach (string n in playerNames) listed.players.Add(new PhotonPlayer { name = n, ID = listed.next_actor++ });
        rooms.Add(listed);
        return listed;
    }

    /// <summary>Stand-in only: another client joins the current room.</summary>
    public static PhotonPlayer AddRemotePlayer(string playerName)
    {
        var other = new PhotonPlayer { name = playerName, ID = room.next_actor++ };
        room.players.Add(other);
        Engine.Post(() => Engine.Broadcast("OnPhotonPlayerConnected", other));
        return other;
    }

    /// <summary>Stand-in only: another client leaves the current room.</summary>
    public static void RemoveRemotePlayer(PhotonPlayer other)
    {
        room.players.Remove(other);
        Engine.Post(() => Engine.Broadcast("OnPhotonPlayerDisconnected", other));
    }

    /// <summary>Stand-in only: a fresh client with no connection and an empty lobby.</summary>
    public static void Reset()
    {
        connected = insideLobby = false;
        room = null;
        rooms.Clear();
        player = new PhotonPlayer { isLocal = true, name = "" };
    }
}
