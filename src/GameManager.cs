using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Spawns the local player on the map and hands it, VehicleManager and PlayerList the managers
/// they share.
/// </summary>
public class GameManager : MonoBehaviour
{
    public GUIManager gui_manager;
    public PlayerList player_list;
    public Transform spawn_point;

    private VehicleManager vehicle_manager;
    private PlayerManager player;
    private float saved_hp = 100f;

    void Start()
    {
        vehicle_manager = GetComponent<VehicleManager>();
        vehicle_manager.gui_manager = gui_manager;
        player_list.gui_manager = gui_manager;
        SpawnPlayer(spawn_point.position, spawn_point.rotation, false);
    }

    /// <summary>
    /// The skin chosen in the shop goes with the player as instantiation data for SkinManager.
    /// </summary>
    public void SpawnPlayer(Vector3 position, Quaternion rotation, bool with_saved_data)
    {
        object[] data = new object[] { ObscuredPrefs.GetInt("CharacterNumber") };
        player = PhotonNetwork.Instantiate("Player", position, rotation, 0, data).GetComponent<PlayerManager>();
        player.game_manager = this;
        player.vehicle_manager = vehicle_manager;
        player.gui_manager = gui_manager;
        if (with_saved_data)
        {
            player.hp = saved_hp;
        }
        gui_manager.player = player;
        gui_manager.SetGuiState(GUIManager.GuiState.Player);
    }

    /// <summary>
    /// Removes the on-foot player, keeping its hp for the SpawnPlayer that follows.
    /// </summary>
    public void DestroyPlayerWithSaveDate()
    {
        saved_hp = player.hp;
        PhotonNetwork.Destroy(player.gameObject);
    }

    public void OnPlayerDeath()
    {
        gui_manager.OnPlayerDeath();
    }

    /// <summary>
    /// Respawns the player after a death inside a vehicle.
    /// </summary>
    public void Death()
    {
        SpawnPlayer(spawn_point.position, spawn_point.rotation, false);
    }

    /// <summary>
    /// Spawns a prefab under the room's limits, counted as SaveAndLoad.Load counts them.
    /// </summary>
    public void SpawnObject(string name, Vector3 point)
    {
        if (Resources.Load<GameObject>(name) == null)
        {
            return;
        }
        bool prop = name.StartsWith("Prop");
        if (prop ? RoomProperties.GetPropsCount() >= RoomProperties.GetMaxProps() : RoomProperties.GetVehiclesCount() >= RoomProperties.GetMaxVehicles())
        {
            return;
        }
        if (prop)
        {
            RoomProperties.AddPropsCount(1);
        }
        else
        {
            RoomProperties.AddVehiclesCount(1);
        }
        PhotonNetwork.Instantiate(name, point, Quaternion.identity, 0, null);
    }
}
