/*
 * Holds inspector references: a halo object and weapon-skin slots, seven by default.
 */
using UnityEngine;

public class NetworkWeaponsHelper : MonoBehaviour {

	public GameObject physic_gun_halo;
	public GameObject[] weapon_skins = new GameObject[7];
}
