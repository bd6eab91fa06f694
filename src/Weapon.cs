/*
 * Keeps a weapon's ammo and its fire and reload flags, and plays its animation triggers, sounds
 * and rifle muzzle flash. Fire spends a round without checking the count, so callers must check
 * bullets first. Nothing here calls OnFireEnd or OnReloadEnd. Until OnReloadEnd runs, reload stays
 * true and bullets are not refilled.
 */
using UnityEngine;
using System.Collections;

public class Weapon : MonoBehaviour {
	public enum WeaponType{GraviGun, Rifle, Katana, RPG, GrenadeLauncher, SniperRifle}
	public WeaponType weapon_type;
	public int max_bullets;
	public int bullets;
	public float damage;
	public float distance;
	public float fire_speed;
	public int weapon_state;
	public float field_of_view;
	public float repulsion_force = 10f;
	public GameObject muzzle_flash;
	public Vector3 muzzle_rotation_vector;
	public SkinnedMeshRenderer[] sniper_mesh;
	public AudioClip fire_sound;
	public AudioClip reload_sound;
	public AudioClip hit_sound;
	private AudioSource audio_source;
	private Animator animator;
	public bool reload;
	public bool fire;
	void Awake(){
		animator = GetComponent<Animator>();
		audio_source = GetComponent<AudioSource>();
		bullets = max_bullets;
	}
	public void Fire(){
		bullets --;
		animator.SetTrigger("Fire");
		audio_source.PlayOneShot(fire_sound);
		fire = true;
		if(weapon_type == WeaponType.Rifle){
			StartCoroutine("MuzzleFlash");
		}
	}
	public void Reload(){
		animator.SetTrigger("Reload");
		audio_source.PlayOneShot(reload_sound);
		reload = true;
		fire = false;
	}
	void OnReloadEnd(){
		reload = false;
		bullets = max_bullets;
	}
	void OnFireEnd(){
		fire = false;
		// Single-shot launchers start reloading as soon as a shot ends.
		if(weapon_type == WeaponType.RPG || weapon_type == WeaponType.GrenadeLauncher ){
			Reload();
		}
	}
	public void ActiveSniperMesh(bool active){
		for(int i = 0; i < sniper_mesh.Length; i++){
			sniper_mesh[i].enabled = active;
		}
	}
	IEnumerator MuzzleFlash(){
		// Integer Random.Range excludes its upper bound, so the angle runs from 0 to 358. With a
		// vector of (0, 0, 1) and 90, the flash turns 90 degrees about z.
		muzzle_flash.transform.localRotation = Quaternion.Euler( muzzle_rotation_vector * Random.Range(0,359));
		muzzle_flash.SetActive(true);
		yield return new WaitForSeconds(0.04f);
		muzzle_flash.SetActive(false);
	}
	void OnDisable(){
		if(weapon_type == WeaponType.Rifle){
			// Keeps the flash from staying lit if the weapon is disabled mid-flash.
			StopCoroutine("MuzzleFlash");
			muzzle_flash.SetActive(false);
		}
	}
}
