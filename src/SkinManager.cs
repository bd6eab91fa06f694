/*
 * Shows the chosen character skin and its networked weapon models on a Photon-synchronized player.
 * The skin index arrives as the first instantiation data item. Remote copies show their model at
 * Start, while the owner's copy stays hidden until ActivePlayerOnDeath. The weapon and halo calls
 * act on the weapon set of the current skin.
 */
using System;
using UnityEngine;

public class SkinManager : Photon.MonoBehaviour
{
    [Serializable]
    public class PlayerSkinSetup
    {
        public GameObject model;
        public Avatar avatar;
        public NetworkWeaponsHelper root_network_weapon;
    }

    public PlayerSkinSetup[] player_skins;

    public int skin_number;

    private Animator animator;

    private int network_weapon_number = -1;

    private int last_network_weapon;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void Start()
    {
        object[] instantiationData = photonView.instantiationData;
        // The spawner must pass the skin index as an int in the first slot, or the cast throws.
        skin_number = (int)instantiationData[0];

        if (!photonView.isMine)
        {
            ActivePlayerSkin();
        }
    }

    private void ActivePlayerSkin()
    {
        player_skins[skin_number].model.SetActive(true);
        animator.avatar = player_skins[skin_number].avatar;
    }

    public void ActivePlayerOnDeath(int weapon_number)
    {
        player_skins[skin_number].model.SetActive(true);
        animator.avatar = player_skins[skin_number].avatar;
        ActiveWeapon(weapon_number);
    }

    public void ActiveWeapon(int number)
    {
        // Repeating the current weapon number returns early, so a weapon sent again does not
        // toggle the models. The field starts at no weapon, so the first number asked for, 0
        // included, is shown.
        if (network_weapon_number != number)
        {
            network_weapon_number = number;
        }
        else { return; }

        // Hiding all weapons before showing one keeps exactly one visible; number must be a valid
        // index into weapon_skins.
        for (int i = 0; i < player_skins[skin_number].root_network_weapon.weapon_skins.Length; i++)
        {
            player_skins[skin_number].root_network_weapon.weapon_skins[i].SetActive(false);
        }

        player_skins[skin_number].root_network_weapon.weapon_skins[number].SetActive(true);
    }

    public void ActivePhysicGunHalo(bool active)
    {
        // SetActive is called only when the state actually changes.
        if (player_skins[skin_number].root_network_weapon.physic_gun_halo.activeSelf != active)
        {
            player_skins[skin_number].root_network_weapon.physic_gun_halo.SetActive(active);
        }
    }
}
