/*
 * Tracks who sits in a networked vehicle, its hit points and its explosion. Seats are Photon
 * player IDs in players, with slot 0 as the driver seat and 0 meaning empty. Only the owner of the
 * photon view edits seats, and OnPhotonSerializeView streams them with the hit points to other
 * clients. Nickname labels are built in Awake and refreshed from the seats every half second. The
 * members that use vehicle_manager depend on Start having run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Vehicle : Photon.MonoBehaviour {
	public enum TypeVehicle {Car, Aeroplane, Helicopter, SpaceShip}
	public TypeVehicle type_vehicle;
	private VehicleManager vehicle_manager;
	private Rigidbody rigidbody;
	public Transform[] nickname_points;
	private GameObject[] nicknames;
	private TextMesh[] nicknames_text;
	public CarSetup car_setup;
	public AeroplaneSetup aeroplane_setup;
	public HelicopterSetup helicopter_setup;
	public SpaceShipSetup space_ship_setup;
	/// <summary>
	/// The seat count is fixed in Awake. The list must keep this length, because serialization
	/// reads exactly this many IDs.
	/// </summary>
	private int players_count;
	public List<int> players = new List<int>();
	public float force_for_explode = 40f;
	public GameObject explosion_particle;
	public Vector3 explosion_position;
	public float current_hp { get; set; }
	public float max_hp;
    public bool destroy;
	public bool explode_on_collision;
	void Awake () {
		players_count = players.Count;
		rigidbody = GetComponent<Rigidbody>();
		current_hp = max_hp;
		SetupNickNames();
		StartCoroutine( UpdateNickNames() );
	}
	void Start(){
		vehicle_manager = VehicleManager.Instance;
	}
	public void EnableOrDisableController(bool active){
		switch(type_vehicle){
			case TypeVehicle.Car:
				car_setup.car_audio.StopSound();
				car_setup.car_audio.enabled = active;
				car_setup.car_user_control.enabled = active;
				if(!active){
					car_setup.car_controller.Move(0f,0f,0f,0f);
				}
				break;
			case TypeVehicle.Aeroplane:
				aeroplane_setup.aeroplane_user_control.enabled = active;
				if(active){
					aeroplane_setup.aeroplane_audio.StartSound();
				}else{
					aeroplane_setup.aeroplane_audio.StopSound();
					aeroplane_setup.aeroplane_controller.ResetEngine();
				}
				break;
			case TypeVehicle.Helicopter:
				helicopter_setup.helicopter_controller.isDriver = active;
				if(active){
					helicopter_setup.helicopter_controller.Sit();
				}else{
					helicopter_setup.helicopter_controller.Exit();
				}
				break;
			case TypeVehicle.SpaceShip:
				space_ship_setup.space_ship_controller.isDriver = active;
				if(active){
					space_ship_setup.space_ship_controller.Sit();
				}else{
					space_ship_setup.space_ship_controller.Exit();
				}
				break;
		}
	}
	void SetupNickNames(){
		GameObject res = Resources.Load <GameObject>("Nickname");
		// One label per nickname point. UpdateNickNames indexes these arrays by seat, so there
		// must be at least as many points as seats.
		nicknames = new GameObject[nickname_points.Length];
		nicknames_text = new TextMesh[nickname_points.Length];
		for(int i = 0; i < nickname_points.Length; i++){
			GameObject o = Instantiate( res, nickname_points[i].position, Quaternion.identity);
			o.transform.parent = nickname_points[i];
			nicknames[i] = o;
			nicknames_text[i] = nicknames[i].GetComponentInChildren<TextMesh>();
		}
	}
	IEnumerator UpdateNickNames(){
		while(true){
			yield return new WaitForSeconds( 0.5f );
			for(int i = 0; i < players_count; i++){
				if( players[i] == 0 ){
					// При игроке равном 0, никнейм будет скрыт
					if(nicknames[i].activeSelf){
						nicknames[i].SetActive(false);
					}
					nicknames_text[i].text = string.Empty;
					continue;
				}
				// Searches the room's players one by one. If no player has the seat's ID, the
				// label keeps its previous text and visibility.
				for(int e = 0; e < PhotonNetwork.playerList.Length; e++){
					if(PhotonNetwork.playerList[e].ID == players[i]){
						if( !nicknames[i].activeSelf ){
							nicknames[i].SetActive(true);
						}
						nicknames_text[i].text = PhotonNetwork.playerList[e].name;
					}
				}
			}
		}
	}
	/// <summary>
	/// The driver's controls are switched off before the seat is freed. A non-owner sends
	/// RemovePlayer to all clients, and only the owner's copy acts on it.
	/// </summary>
	public void ExitVehicle(){
		int player_id = PhotonNetwork.player.ID;
		if(IsDriver()){
			EnableOrDisableController(false);
		}
		if( photonView.isMine ){
			RemovePlayer (player_id);
		}else{
			photonView.RPC("RemovePlayer", PhotonTargets.All, player_id);
		}
	}
	public bool IsDriver(){
		if(players[0] == PhotonNetwork.player.ID){
			return true;
		}
		return false;
	}
	public bool CanSitOnDriverPlace(){
		if(players[0] == 0){
			return true;
		}
		return false;
	}
	/// <summary>
	/// Stops at the first empty seat. For seats {5, 0} the loop stops at 1 and returns true; for
	/// {5, 7} it runs to 2 and returns false.
	/// </summary>
	public bool CanSit(){
		int i = 0;
		for(; i < players_count; i++){
			 if(players[i] == 0) {
			 	break;
			 }
		}
		if(i == players_count){
			return false;
		}
		return true;
	}
	public bool PlayersInVehicle(){
		for(int i = 0; i < players_count; i++){
			 if(players[i] != 0) {
			 	return true;
			 }
		}
		return false;
	}
	[PunRPC]
	public void TakeDamage(float damage){
		// Hit points change only on the owner, and other clients get them through serialization.
		// The destroy flag stops a second explosion when more damage arrives at zero or below.
		if(photonView.isMine){
			current_hp -= damage;
			if(current_hp <= 0.0f && !destroy){
				VehicleExplode();
				photonView.RPC("VehicleExplode", PhotonTargets.Others);
			}
		}
		if(vehicle_manager.PlayerInVehicle( this )){
			vehicle_manager.gui_manager.SetSliderHpValue(current_hp, max_hp);
		}
	}
	[PunRPC]
	void VehicleExplode(){
		destroy = true;
		 GameObject o = Instantiate(explosion_particle, transform.position + explosion_position, Quaternion.identity);
		 o.transform.SetParent( transform);
		if (photonView.isMine) {
			rigidbody.AddForce( Vector3.up * 5000f, ForceMode.Impulse);
		}
		if(vehicle_manager.PlayerInVehicle( this )){
			if(photonView.isMine){
				EnableOrDisableController(false);
			}
			vehicle_manager.StartCoroutine("DeathInVehicle", 2f);
		}
		if(photonView.isMine){
			Invoke("Destroy", 2f);
		}
	}
	private void Destroy(){
		PhotonNetwork.Destroy (gameObject);
	}
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info){
		if(stream.isWriting){
			foreach( int id in players ){
				stream.SendNext(id);
			}
			stream.SendNext(current_hp);
		}else{
			for(int i = 0; i < players_count; i++){
				int id = (int)stream.ReceiveNext();
				// IDs are always read, so the hit points that follow are read in the right place,
				// but only non-owners apply them.
				if( !photonView.isMine ){
					players[i] = id;
				}
			}
			current_hp = (float)stream.ReceiveNext();
		}
	}
	[PunRPC]
	public void RemovePlayer(int id){
		if( !photonView.isMine ){
			return;
		}
		for(int i = 0; i < players.Count; i++){
			if(players[i] == id){
				players[i] = 0;
				break;
			}
		}
	}
	[PunRPC]
	public void AddPlayer(int id){
		if( !photonView.isMine ){
			return;
		}
		for(int i = 0; i < players.Count; i++){
			if(players[i] == 0){
				players[i] = id;
				break;
			}
		}
	}
	void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer){
		if(photonView.isMine){
			int other_player_id = otherPlayer.ID;
			RemovePlayer(other_player_id);
		}
	}
	void OnCollisionEnter(Collision collision){
		if(explode_on_collision){
			if(photonView.isMine){
				// Dealing the whole current HP drives it to zero. Any hit faster than
				// force_for_explode (40 by default) therefore explodes the vehicle.
				if(collision.relativeVelocity.magnitude > force_for_explode){
						TakeDamage(current_hp);
				}
			}
		}
		if(IsDriver() && collision.transform.tag == "Player"){
			// Only the driver's client reports hitting a player. The damage is five times the
			// impact speed, so a 12-unit hit deals 60.
			if(collision.relativeVelocity.magnitude > 10.0f){
				PhotonView player_view = collision.transform.GetComponent<PhotonView>();
				player_view.RPC("TakeDamagePlayer", PhotonTargets.All, 
				collision.relativeVelocity.magnitude * 5.0f, GlobalCommand.PlayerRepulsion(collision.transform.position, transform.position), 500f, Vector3.zero);
			}
		}
	}
	void OnDisable(){
		// A vehicle disabled with the local player inside, and not exploded, puts the player out
		// two units right and two up. PlayerInVehicle being true also means cur_vehicle is set for
		// ExtraExit.
		if(!destroy && vehicle_manager.PlayerInVehicle(this)){
			Vector3 exit_position = transform.position + transform.right * 2f + Vector3.up * 2f;
			vehicle_manager.ExtraExit(exit_position);
		}
	}
}
