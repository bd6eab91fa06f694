/*
 * Wraps the current Photon room's custom properties as typed static getters and setters for prop
 * and vehicle limits and counts, and for the game mode. Each setter sends a one-key Hashtable
 * through SetCustomProperties. Each getter reads room.customProperties and casts the value to int,
 * so its key must already hold an int before it is read. Every call dereferences
 * PhotonNetwork.room.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class RoomProperties : MonoBehaviour
{
  /// <summary>
  /// The enum order defines the stored integers, with Building_Free as 0 and Deathmatch as 6, so
  /// reordering it changes what stored values mean.
  /// </summary>
  public enum GameMode { Building_Free, Building_Private, Building_Share, Adventure, TTT, Battle, Deathmatch }

  public static void SetMaxProps(int count)
  {
    Hashtable InRoomProps = new Hashtable();
    InRoomProps.Add("MaxProps", count);
    PhotonNetwork.room.SetCustomProperties(InRoomProps);
  }

  public static int GetMaxProps()
  {
    return (int)PhotonNetwork.room.customProperties["MaxProps"];
  }

  public static void SetPropsCount(int count)
  {
    Hashtable InRoomProps = new Hashtable();
    InRoomProps.Add("PropsCount", count);
    PhotonNetwork.room.SetCustomProperties(InRoomProps);
  }

  public static void AddPropsCount(int count)
  {
    // Adds to the stored value and writes back the total. For example, a stored 5 with count -2
    // becomes 3, so a negative count decreases it.
    int Count = GetPropsCount() + count;
    Hashtable InRoomProps = new Hashtable();
    InRoomProps.Add("PropsCount", Count);
    PhotonNetwork.room.SetCustomProperties(InRoomProps);
  }

  public static int GetPropsCount()
  {
    return (int)PhotonNetwork.room.customProperties["PropsCount"];
  }

  public static void SetMaxVehicles(int count)
  {
    Hashtable InRoomProps = new Hashtable();
    InRoomProps.Add("MaxVehicles", count);
    PhotonNetwork.room.SetCustomProperties(InRoomProps);
  }

  public static int GetMaxVehicles()
  {
    return (int)PhotonNetwork.room.customProperties["MaxVehicles"];
  }

  public static void SetVehiclesCount(int count)
  {
    Hashtable InRoomProps = new Hashtable();
    InRoomProps.Add("VehiclesCount", count);
    PhotonNetwork.room.SetCustomProperties(InRoomProps);
  }

  public static void AddVehiclesCount(int count)
  {
    // Works the same as AddPropsCount, but on the "VehiclesCount" key.
    int Count = GetVehiclesCount() + count;
    Hashtable InRoomProps = new Hashtable();
    InRoomProps.Add("VehiclesCount", Count);
    PhotonNetwork.room.SetCustomProperties(InRoomProps);
  }

  public static int GetVehiclesCount()
  {
    return (int)PhotonNetwork.room.customProperties["VehiclesCount"];
  }

  public static GameMode GetGameMode()
  {
    // The value is unboxed to int before the enum cast, so the stored value must be an int such as
    // GameModeToInt returns.
    return (GameMode)(int)PhotonNetwork.room.customProperties["GameMode"];
  }

  public static int GameModeToInt(GameMode mode)
  {
    return (int)mode;
  }
}
