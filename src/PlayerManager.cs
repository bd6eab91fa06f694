/*
 * Holds one player's health and death state on every client that has a copy of it. Damage arrives
 * through TakeDamagePlayer, as an RPC or from explosions. Every copy may spawn a blood effect, but
 * only the owning client lowers hp, flashes the screen and pushes the body. At zero hp the owner
 * runs Death, which after three seconds removes the network object and asks the game manager to
 * spawn a new player. The components that damage and death use are looked up only on the owning
 * client, and those code paths run only there.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;

public class PlayerManager : Photon.MonoBehaviour
{
    public ObscuredFloat hp;
    public bool death;
    public Transform camera;
    public Transform third_camera;
    [HideInInspector] public GameManager game_manager;
    [HideInInspector] public VehicleManager vehicle_manager;
    [HideInInspector] public GUIManager gui_manager;

    /*PRIVATE*/
    private AnimSync anim_sync;
    private Animator animator;
    private WeaponManager weapon_manager;
    private PlayerControllerRigidbody player_controller;
    private Rigidbody m_rigidbody;
	private bool damaged;
    public float damage_flash_speed = 5f;
    public Color damage_flash_colour = new Color(1f, 0f, 0f, 0.1f);  

    #region GAME_METHODS
    void Start()
    {
        if (photonView.isMine)
        {
            gui_manager.SetSliderHpValue(hp, 100f);
            animator = GetComponent<Animator>();
            // The animator stays off while the player is alive and is switched on only by Death to
            // play the death animation.
            animator.enabled = false;
            weapon_manager = GetComponent <WeaponManager>();
            player_controller = GetComponent<PlayerControllerRigidbody>();
            m_rigidbody = GetComponent<Rigidbody>();
            gameObject.name = "My Player";
        }
        else
        {
            gameObject.name = photonView.owner.name;
        }

        anim_sync = GetComponent<AnimSync>();
    }

    void Update()
    {
        if (photonView.isMine)
        {
            UpdateDamageScreen();
        }
    }

    void UpdateDamageScreen()
    {
        // If the player has just been damaged...
        if (damaged)
        {
            // ... set the colour of the damageImage to the flash colour.
            gui_manager.damage_image.color = damage_flash_colour;
        }
        // Otherwise...
        else
        {
            // ... transition the colour back to clear.
            gui_manager.damage_image.color = Color.Lerp (gui_manager.damage_image.color, Color.clear, damage_flash_speed * Time.deltaTime);
        }
        
        // The flag is cleared every frame, so a hit shows the full flash colour for one frame and
        // then fades. With speed 5 at 60 frames per second, each frame moves about 8% of the
        // remaining way to clear.
        damaged = false;
    }
    
    [PunRPC]
    public void TakeDamagePlayer(float damage, Vector3 dir, float explosion_force, Vector3 hit_point)
    {
        //effect
        if(hit_point != Vector3.zero && anim_sync.death == false)
        {
            // A zero hit point, which explosions pass, means no blood effect is spawned.
            Instantiate((GameObject)Resources.Load("Blood"), hit_point, Quaternion.LookRotation((hit_point - new Vector3(transform.position.x, hit_point.y, transform.position.z))));
        }

        if (photonView.isMine == true)
        {
            // A dead player ignores further hits, so Death cannot start twice.
            if (death == true) {return;}

            hp = hp - damage;
            damaged = true;
            gui_manager.SetSliderHpValue(hp, 100f);
            m_rigidbody.AddForce(dir * explosion_force, ForceMode.Impulse);

            if (hp <= 0 && death == false)
            {
                StartCoroutine(Death());
            }
        }
    }

    IEnumerator Death()
    {
        game_manager.OnPlayerDeath();

        m_rigidbody.drag = 2.5f;
        death = true;
        anim_sync.death = true;
        player_controller.enabled = false;
        weapon_manager.PlayerDeath();
        animator.enabled = true;
        animator.SetBool("Death", death);
        third_camera.gameObject.SetActive(true);

        yield return new WaitForSeconds(3f);

        PhotonNetwork.Destroy(gameObject);
        game_manager.SpawnPlayer(Vector3.up * 5f, Quaternion.identity, false);
    }

    void SpawnObject()
    {
        Ray r = new Ray(camera.transform.position, camera.transform.forward);
        RaycastHit hit;

        if (Physics.Raycast(r, out hit, 10f))
        {
            game_manager.SpawnObject("cop_mesh", hit.point);
        }
    }

    #endregion
}
