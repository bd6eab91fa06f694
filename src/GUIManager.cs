using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map's on-screen interface: hp, damage flash, the panel of each control state, the players
/// list, and the buttons that act on the local player GameManager spawned.
/// </summary>
public class GUIManager : MonoBehaviour
{
    public enum GuiState { Player, Car, Aeroplane, Helicopter, SpaceShip, FreeLook }

    [Serializable]
    public class PlayersListSetup
    {
        public Text room_name;
        public Text players_count;
        public Transform root_list;
    }

    public Slider hp_slider;
    public Image damage_image;
    public GameObject physic_gun_buttons;
    public Toggle rotation_toggle;
    public GameObject death_panel;
    public GameObject kick_text_panel;
    public PlayersListSetup players_list_setup = new PlayersListSetup();
    // One panel per GuiState, in the enum's order.
    public GameObject[] state_panels;
    public float use_distance = 5f;
    [HideInInspector] public PlayerManager player;

    public GuiState state { get; private set; }

    public void SetSliderHpValue(float value, float max)
    {
        hp_slider.maxValue = max;
        hp_slider.value = value;
    }

    public void ActivePhysicGunButtons(bool active)
    {
        physic_gun_buttons.SetActive(active);
        // The gun ends rotate mode on every drop, so its toggle goes off with the buttons.
        if (!active)
        {
            rotation_toggle.isOn = false;
        }
    }

    public void SetGuiState(GuiState new_state)
    {
        state = new_state;
        death_panel.SetActive(false);
        for (int i = 0; i < state_panels.Length; i++)
        {
            state_panels[i].SetActive(i == (int)new_state);
        }
    }

    public void OnPlayerDeath()
    {
        foreach (GameObject panel in state_panels)
        {
            panel.SetActive(false);
        }
        ActivePhysicGunButtons(false);
        death_panel.SetActive(true);
    }

    #region BUTTONS
    public void Fly()
    {
        player.GetComponent<PlayerControllerRigidbody>().Fly();
    }

    public void FreezeObject()
    {
        player.gameObject.GetComponentInChildren<GraviGun>(true).FreezeObject();
    }

    public void SetRotation(bool active)
    {
        player.gameObject.GetComponentInChildren<GraviGun>(true).SetRotation(active);
    }

    public void SelectWeapon(int number)
    {
        player.GetComponent<WeaponManager>().SelectWeapon(number);
    }

    /// <summary>
    /// Uses what the player looks at: sits in a vehicle or works a mechanism.
    /// </summary>
    public void Use()
    {
        RaycastHit hit;
        if (!Physics.Raycast(new Ray(player.camera.position, player.camera.forward), out hit, use_distance))
        {
            return;
        }
        Vehicle vehicle = hit.transform.GetComponentInParent<Vehicle>();
        Mechanism mechanism = hit.transform.GetComponentInParent<Mechanism>();
        if (vehicle != null)
        {
            VehicleManager.Instance.SitDownVehicle(vehicle);
        }
        else if (mechanism != null)
        {
            mechanism.DoAction();
        }
    }
    #endregion
}
