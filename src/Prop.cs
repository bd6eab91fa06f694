/*
 * Networked physics object that can be picked up, pushed and, for explosive and mine types, blown
 * up. Ownership decides who simulates it: the owner runs the rigidbody and streams whether it
 * holds the prop and whether it is kinematic, while other clients keep it kinematic. Damage goes
 * to TakeDamageProp on the owner, which runs PropExplode locally and by RPC on the others. Each
 * client then spawns the effect and applies area damage after a short delay, and the owner removes
 * the object shortly after. On removal the master client lowers the room's prop or vehicle count.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class Prop : Photon.MonoBehaviour {
	public enum PropType
	{
		Default,
		Vehicle,
		Explode,
		Mine
	}
    
    [System.Serializable]
    public class ExplodeSetup
	{
        public bool chain_reaction;
		public bool explode;
		public float damage;
		public float radius;
        public float repulsion_force_player = 10f;
		public ParticleSystem explosion_particle;
	}

	public PropType type;
    public bool take;
    public bool local_take;
    public bool is_kinematic;
    public ExplodeSetup explode_setup;
   
    /*PRIVATE*/
    private Rigidbody rigidbody;
    private Vehicle vehicle;

    #region GAME_METHODS
    void Awake()
    {
        rigidbody = GetComponent<Rigidbody>();
        if(type == PropType.Vehicle){vehicle = GetComponent<Vehicle>();}
    }

    void Start ()
    {
    }

    public bool CanGet()
    {
        // A prop already held by someone cannot be taken. Otherwise a vehicle must be intact and
        // empty, an explosive prop or mine must be unexploded, and a default prop is always
        // available.
        if (take == true) {return false;}

        if(type == PropType.Default) {return true;}
        if(type == PropType.Explode && explode_setup.explode == false) {return true;}
        if(type == PropType.Vehicle && vehicle.destroy == false && vehicle.PlayersInVehicle() == false) {return true;}
        if(type == PropType.Mine && explode_setup.explode == false) {return true;}

        return false;
    }

    public void SetKinematic(bool kinematic)
    {
        rigidbody.isKinematic = kinematic;
        is_kinematic = kinematic;
    }

    void Update ()
    {
        //if take object another player and not kinematic: off physics
        if (local_take == true) {return;}

        // While this client holds the prop, the rigidbody is left to the holding code. Copies on
        // other clients are forced kinematic, so only the owner simulates physics.
        if(photonView.isMine == false)
        {
            rigidbody.isKinematic = true;
        }
        else
        {
            if (take == false)
            {
                if(is_kinematic == false){rigidbody.isKinematic = false;}
                else {rigidbody.isKinematic = true;}
            }
        }
    }
    
    public void AddForce(float force, Vector3 positon, float radius)
    {
        if (photonView.isMine == true)
        {
            rigidbody.AddExplosionForce(force, positon, radius);
        }
    }

    [PunRPC]
    public void TakeDamageProp()
    {
        // The explode flag makes this one-shot: later hits, including chain reactions from other
        // explosions, do nothing once it is set.
        if(photonView.isMine == true  && explode_setup.explode == false)
        {
            PropExplode();
            photonView.RPC("PropExplode", PhotonTargets.Others);
        }
    }

    [PunRPC]
    void PropExplode()
    {
        explode_setup.explode = true;

        float wait = 0f;
        
        if(type == PropType.Explode) {wait = 0.5f;}
        else {wait = 0.1f;}

        // These methods are invoked by name, so renaming them silently breaks the calls. Removal
        // comes 0.1 seconds after the damage so the owner's ExplodeDamage runs before the network
        // object is destroyed; an Explode prop, for example, deals damage at 0.5 s and disappears
        // at 0.6 s.
        Invoke("ExplodeDamage", wait);
        if (photonView.isMine == true) {Invoke("Destroy", wait + 0.1f);}
    }
    #endregion
    
    void ExplodeDamage()
    {
        Instantiate(explode_setup.explosion_particle, transform.position, Quaternion.identity);

		Collider[] colliders = Physics.OverlapSphere(transform.position, explode_setup.radius);
        List<GameObject> vehicle_list = new List<GameObject>();

		foreach (Collider col_obj in colliders)
		{
            if(col_obj.transform.root == transform) {continue;}
			string tag_object = col_obj.transform.tag;
			float distance = Vector3.Distance(transform.position,  col_obj.transform.position);

            float damage;

            // Full damage within one unit, then inverse falloff: 60 damage at a distance of 4
            // gives 15.
            if(distance <= 1)
            {
                damage =  explode_setup.damage;
            }
            else
            {
                damage = explode_setup.damage / distance;
            }

			if(tag_object == "Vehicle")
			{
				// A vehicle with several colliders is damaged only once per explosion.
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
                    // Every client runs this, but TakeDamagePlayer changes health only on the copy
                    // the client owns.
                    col_obj.GetComponent<PlayerManager>().TakeDamagePlayer(damage, GlobalCommand.PlayerRepulsion(col_obj.transform.position, transform.position), explode_setup.repulsion_force_player, Vector3.zero) ;
                    break;
                case "Vehicle":
                    col_obj.transform.root.GetComponent<Vehicle>().TakeDamage(damage);  
                    break;
                case "Prop":
                Prop prop = col_obj.transform.root.GetComponent<Prop>();
                prop.AddForce(25000f, transform.position, explode_setup.radius);
                // The other prop explodes only through the client that owns it, since
                // TakeDamageProp checks ownership.
                if(explode_setup.chain_reaction == true && prop.type == Prop.PropType.Explode && prop.explode_setup.explode == false) {prop.TakeDamageProp();}
                    break;
            }
		}
    }

    void Destroy()
    {
        PhotonNetwork.Destroy(gameObject);
    }

    void OnTriggerEnter(Collider other)
    {
        if (type == PropType.Mine && photonView.isMine == true)
        {
            // An unheld mine goes off on any trigger contact, while one held by this client
            // ignores players and vehicles. The RPC reaches every client, but only the owner's
            // TakeDamageProp acts.
            if (local_take == false)
            {
                photonView.RPC("TakeDamageProp", PhotonTargets.All);
            }
            else if (local_take == true && other.tag != "Player" && other.tag != "Vehicle")
            {
                photonView.RPC("TakeDamageProp", PhotonTargets.All);
            }
        }
    }

    #region PUN_METHODS
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting == true)
        {
            // The owner sends its own holding flag, which readers store as take, so other clients
            // see the prop as held.
            stream.SendNext(local_take);
            stream.SendNext(is_kinematic);
        }
        else
        {
            take = (bool)stream.ReceiveNext();
            is_kinematic = (bool)stream.ReceiveNext();
        }
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        if (photonView.isMine == true)
        {
            // When a player leaves and this owner is not holding the prop itself, the taken mark
            // is cleared so the prop can be picked up again.
            if (local_take == false && take == true)
            {
                take = false;
            }
        }
    }

    public void ChangeOwner()
    {
        if (photonView.isMine == false)
        {
            photonView.RequestOwnership();
        }
    }

    [PunRPC]
    public void Remove()
    {
        if (photonView.isMine == true)
        {
            PhotonNetwork.Destroy(gameObject);
        }
    }

    void OnDisable()
    {
        if (RoomProperties.GetGameMode() == RoomProperties.GameMode.Adventure)
        {
            // The master client alone writes the counts, so removals by two owners at once are
            // not lost to each other's stale copy.
            if (PhotonNetwork.isMasterClient == true)
            {
                switch (type)
                {
                    case PropType.Vehicle:
                        RoomProperties.AddVehiclesCount(-1);
                        break;
                    default:
                        RoomProperties.AddPropsCount(-1);
                        break;
                }
            }
        }
        else
        {
            if (PhotonNetwork.isMasterClient == true)
            {
                switch (type)
                {
                    case PropType.Vehicle:
                        RoomProperties.AddVehiclesCount(-1);
                        break;
                    default:
                        RoomProperties.AddPropsCount(-1);
                        break;
                }
            }
        }
    }
    #endregion
}
