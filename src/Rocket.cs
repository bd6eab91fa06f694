/*
 * Local projectile that flies as a steered rocket or a thrown grenade and explodes on its first
 * trigger contact or when its lifetime runs out. The explosion freezes and hides the body, plays
 * the effect and sound, and hits everything within its radius. Players and vehicles take falloff
 * damage, props are pushed, and unexploded explosive props and mines are set off. The object is
 * destroyed three seconds later.
 */
using UnityEngine;
using System.Collections.Generic;

public class Rocket : MonoBehaviour {

    public enum RocketType
    {
        Rocket,
        Grenade
    }

	public RocketType type;
	/*PRIVATE VARIABLES*/
	private bool explode;
	public float speed;
	public float damage;
	public float radius;
	public float life_time;
	public GameObject rocket;
	public ParticleSystem explosion_particle;
	/*COMPONENTS*/
	private Rigidbody rigidbody;
	private AudioSource audio_source;
	/*PRIVATE COMPONENTS*/
	private float timer;
    public float repulsion_force_player = 10f;

	// Use this for initialization
	void Awake () 
	{
		rigidbody = GetComponent<Rigidbody> ();
		audio_source = GetComponent<AudioSource> ();
	}
	
	void Update () 
	{
		if (type == RocketType.Rocket && !explode)
		{
			// Velocity is reset every frame, so a rocket flies straight along its facing at
			// constant speed, whatever gravity or collisions would do.
			rigidbody.velocity = transform.forward * speed;
			rigidbody.angularVelocity += transform.right * 0.0001f;
		}

        if (type == RocketType.Grenade) {
            // A grenade keeps pointing along its flight path.
            rigidbody.rotation = Quaternion.LookRotation(rigidbody.velocity);
        }
        
		timer += Time.deltaTime;
		if (timer >= life_time && !explode)
		{
			Explode();
		}
	}

	void OnTriggerEnter()
	{
		if (explode == true) {return;}
        
		Explode ();
	}

	void Explode()
	{
		rigidbody.isKinematic = true;
		explode = true;
		explosion_particle.Play ();
		rocket.SetActive (false);

		Collider[] colliders = Physics.OverlapSphere(transform.position, radius);
        List<GameObject> vehicle_list = new List<GameObject>();

		foreach (Collider col_obj in colliders)
		{
			if(col_obj.transform == transform) {continue;}
			string tag_object = col_obj.transform.tag;
			float distance = Vector3.Distance(transform.position,  col_obj.transform.position);

			float modif_damage;

			// Full damage within three units, otherwise divided by distance: 100 damage at 5 units
			// gives 20.
			if(distance <= 3)
			{
				modif_damage =  damage;
			}
			else
			{
				modif_damage = damage / distance;
			}
            
            if(tag_object == "Vehicle")
            {
                if(vehicle_list.Contains(col_obj.transform.root.gameObject) == false)
                {
                    vehicle_list.Add(col_obj.transform.root.gameObject);
                }
                else
                {
                    continue;
                }
            }

            switch (tag_object)
            {
                case "Player":
                    col_obj.GetComponent<PlayerManager>().TakeDamagePlayer(modif_damage, GlobalCommand.PlayerRepulsion(col_obj.transform.position, transform.position, Vector3.up), repulsion_force_player, Vector3.zero);
                    break;
                case "Vehicle":
                    Vehicle vehicle = col_obj.transform.root.GetComponent<Vehicle>();
                    // An aeroplane is dealt its whole current_hp instead of the falloff value.
                    vehicle.TakeDamage(vehicle.type_vehicle == Vehicle.TypeVehicle.Aeroplane ? vehicle.current_hp : modif_damage);  
                    break;
                case "Prop":
                    Prop prop = col_obj.GetComponentInParent<Prop>();
                    prop.AddForce(25000f, transform.position, radius);
                    if(prop.type == Prop.PropType.Explode || prop.type == Prop.PropType.Mine)
                    {
                        if (prop.explode_setup.explode == false)
                        {
                            // Only props not yet exploded are triggered, and TakeDamageProp acts
                            // only where this client owns the prop.
                            prop.TakeDamageProp();
                        }
                    }
                    break;
            }
		}
		audio_source.Play ();
		// The delay lets the particle effect and sound play out after the mesh is hidden.
		Destroy (gameObject, 3f);
	}
}
