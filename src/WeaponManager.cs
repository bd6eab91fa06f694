using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// The local player's weapons: selection, firing while the Fire button is held, and the weapon
/// state remote copies show through SkinManager.
/// </summary>
public class WeaponManager : Photon.MonoBehaviour
{
    // Index is the weapon number; the gravity gun is one of them.
    public Weapon[] weapons;
    public RootWeapon root_weapon;
    public Transform camera;
    // Root of the first-person weapon models, hidden when the player dies.
    public GameObject first_person;
    public int current;

    private SkinManager skin_manager;
    private GraviGun gravi_gun;

    void Start()
    {
        skin_manager = GetComponent<SkinManager>();
        gravi_gun = gameObject.GetComponentInChildren<GraviGun>(true);
        ShowWeapon(current);
    }

    void Update()
    {
        if (!photonView.isMine || !CrossPlatformInputManager.GetButton("Fire"))
        {
            return;
        }
        Weapon weapon = weapons[current];
        if (weapon.weapon_type == Weapon.WeaponType.GraviGun || weapon.fire || weapon.reload)
        {
            return;
        }
        if (weapon.bullets <= 0)
        {
            weapon.Reload();
            return;
        }
        weapon.Fire();
        Shoot(weapon);
    }

    public void SelectWeapon(int number)
    {
        root_weapon.ChangeWeapon();
        ShowWeapon(number);
    }

    private void ShowWeapon(int number)
    {
        current = number;
        for (int i = 0; i < weapons.Length; i++)
        {
            weapons[i].gameObject.SetActive(i == number);
        }
    }

    /// <summary>
    /// Rocket weapons launch their prefab; the others hit what the camera looks at within range.
    /// </summary>
    private void Shoot(Weapon weapon)
    {
        if (weapon.weapon_type == Weapon.WeaponType.RPG || weapon.weapon_type == Weapon.WeaponType.GrenadeLauncher)
        {
            string rocket = weapon.weapon_type == Weapon.WeaponType.RPG ? "Rocket" : "Grenade";
            GameObject shell = PhotonNetwork.Instantiate(rocket, camera.position + camera.forward, camera.rotation, 0, null);
            // The rocket drives itself; the grenade is thrown along the view and falls.
            shell.GetComponent<Rigidbody>().velocity = camera.forward * shell.GetComponent<Rocket>().speed;
            return;
        }
        RaycastHit hit;
        if (!Physics.Raycast(new Ray(camera.position, camera.forward), out hit, weapon.distance))
        {
            return;
        }
        switch (hit.transform.tag)
        {
            case "Player":
                hit.transform.GetComponent<PhotonView>().RPC("TakeDamagePlayer", PhotonTargets.All, weapon.damage, camera.forward, weapon.repulsion_force, hit.point);
                break;
            case "Vehicle":
                hit.transform.root.GetComponent<PhotonView>().RPC("TakeDamage", PhotonTargets.All, weapon.damage);
                break;
            case "Prop":
                Prop prop = hit.transform.GetComponentInParent<Prop>();
                if (prop.type == Prop.PropType.Explode || prop.type == Prop.PropType.Mine)
                {
                    prop.photonView.RPC("TakeDamageProp", PhotonTargets.All);
                }
                break;
        }
    }

    public void PlayerDeath()
    {
        first_person.SetActive(false);
        skin_manager.ActivePlayerOnDeath(current);
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(current);
            stream.SendNext(gravi_gun.take);
        }
        else
        {
            skin_manager.ActiveWeapon((int)stream.ReceiveNext());
            skin_manager.ActivePhysicGunHalo((bool)stream.ReceiveNext());
        }
    }
}
