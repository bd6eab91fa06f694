/*
 * Moves the local player into and out of vehicles and switches cameras and GUI to match. Awake
 * stores the single instance in Instance. Vehicle checks cur_vehicle through PlayerInVehicle, so
 * cur_vehicle marks the vehicle the local player occupies. Entering runs as a coroutine guarded by
 * sit_down_process. Leaving happens through the F key, through ExtraExit when a vehicle is
 * disabled, or through DeathInVehicle after an explosion.
 */
using UnityEngine;
using System.Collections;

public class VehicleManager : Photon.MonoBehaviour {
	public static VehicleManager Instance { get; private set; }
	private GameManager game_manager;
	private Vehicle cur_vehicle;
	public RCCCarCamera car_camera;
	public CarCamera aeroplane_camera;
	public FreeLookCamera free_look_camera;
	public FollowTargetCamera helicopter_camera;
	public SpaceShipCamera space_ship_camera;
	public bool player_in_car;
	[HideInInspector]
	public GUIManager gui_manager;
	private bool sit_down_process;
	void Awake(){
		Instance = this;
		game_manager = GetComponent<GameManager>();
	}
	void Update(){
		if(Input.GetKeyDown(KeyCode.F)){
			ExitVehicle();
		}
	}
	public void SitDownVehicle(Vehicle vehicle){
		Prop prop = vehicle.gameObject.GetComponent<Prop>();
		// Rejects carried props, full or destroyed vehicles, and any new request while an earlier
		// one is still running.
		if( prop.take || !vehicle.CanSit() || vehicle.destroy || sit_down_process){
			return;
		}
		StartCoroutine( SitDownVehicleCoroutine(vehicle) );
	}
	IEnumerator SitDownVehicleCoroutine(Vehicle vehicle){
		sit_down_process = true;
		int player_id = PhotonNetwork.player.ID;
		// Deathmatch: сидим в тачку.
		if(RoomProperties.GetGameMode() == RoomProperties.GameMode.Deathmatch){
			// Taking the driver seat in Deathmatch needs ownership of the vehicle's view, because
			// only the owner's AddPlayer edits seats. Ownership is requested and awaited for up to
			// 1.5 seconds. If it doesn't arrive, the attempt is dropped and the flag cleared.
			if(!vehicle.CanSitOnDriverPlace()){
				// Passenger seat: the request goes to all clients, and only the owner's copy fills
				// the seat.
				vehicle.photonView.RPC("AddPlayer", PhotonTargets.All, player_id);
			}else{
				if( !vehicle.photonView.isMine ){
					float timer = 0f;
					vehicle.photonView.RequestOwnership();
					while(!vehicle.photonView.isMine && timer <= 1.5f){
						timer += Time.deltaTime;
						yield return null;
					}
					if(!vehicle.photonView.isMine) {
						sit_down_process = false;
						cur_vehicle = null;
						yield break;
					}
				}
				vehicle.AddPlayer(player_id);
			}
		// Survival: сидим в тачку
		}else{
			if( vehicle.photonView.isMine ) {
				vehicle.AddPlayer(player_id);
			}else{
				vehicle.photonView.RPC("AddPlayer", PhotonTargets.All, player_id);
			}
		}
		cur_vehicle = vehicle;
		gui_manager.SetSliderHpValue(cur_vehicle.current_hp, cur_vehicle.max_hp);
		// IsDriver reads this client's copy of the seats.
		if( cur_vehicle.IsDriver() ) {
			switch(cur_vehicle.type_vehicle){
				case Vehicle.TypeVehicle.Car:
					gui_manager.SetGuiState(GUIManager.GuiState.Car);
					break;
				case Vehicle.TypeVehicle.Aeroplane:
					gui_manager.SetGuiState(GUIManager.GuiState.Aeroplane);
					break;
				case Vehicle.TypeVehicle.Helicopter:
					gui_manager.SetGuiState(GUIManager.GuiState.Helicopter);
					break;
				case Vehicle.TypeVehicle.SpaceShip:
					gui_manager.SetGuiState(GUIManager.GuiState.SpaceShip);
					break;
			}
		}else{
			gui_manager.SetGuiState(GUIManager.GuiState.FreeLook);
		}
		player_in_car = true;
		// cur_vehicle must be set before EnableVehicleCamera, which reads it for the driver check
		// and the vehicle type.
		game_manager.DestroyPlayerWithSaveDate();
		EnableVehicleCamera( cur_vehicle );
		cur_vehicle.EnableOrDisableController(cur_vehicle.IsDriver());
		sit_down_process = false;
	}
	public void ExitVehicle(){
		if( !player_in_car || cur_vehicle == null ){
			return;
		}
		// A destroyed vehicle can't be left by hand; DeathInVehicle ends the stay instead.
		if(cur_vehicle.destroy){
			return;
		}
		player_in_car = false;
		cur_vehicle.ExitVehicle();
		// Respawns two units to the vehicle's right and two up, using only its yaw so the player
		// stands upright.
		game_manager.SpawnPlayer(cur_vehicle.transform.position + cur_vehicle.transform.right * 2f + Vector3.up * 2f, 
		 Quaternion.Euler(0f, cur_vehicle.transform.eulerAngles.y, 0f), true);
		SwitchOffCameras();
		cur_vehicle = null;
	}
	public void ExtraExit(Vector3 exit_position){
		// Has no guards, so callers must have a current vehicle.
		player_in_car = false;
		cur_vehicle.ExitVehicle();
		game_manager.SpawnPlayer(exit_position, 
		 Quaternion.Euler(0f, cur_vehicle.transform.eulerAngles.y, 0f), true);
		SwitchOffCameras();
		cur_vehicle = null;
	}
	public void EnableVehicleCamera(Vehicle vehicle){
		CameraConfig camera_config = vehicle.gameObject.GetComponent<CameraConfig>();
		// Drivers get the camera for their vehicle type, and passengers get the free-look camera.
		if( cur_vehicle.IsDriver()){
			if(cur_vehicle.type_vehicle == Vehicle.TypeVehicle.Car){
				car_camera.distance 	= camera_config.car_config.distance;
				car_camera.height 		= camera_config.car_config.height;
				car_camera.SetTarget( vehicle.transform );
				car_camera.gameObject.SetActive(true);
			}
			if(cur_vehicle.type_vehicle == Vehicle.TypeVehicle.Aeroplane){
				aeroplane_camera.SetConfig( camera_config.aeroplane_config.distance, camera_config.aeroplane_config.height);
				aeroplane_camera.SetTarget(vehicle.transform);
				aeroplane_camera.gameObject.SetActive(true);
			}
			if(cur_vehicle.type_vehicle == Vehicle.TypeVehicle.Helicopter){
				helicopter_camera.SetTarget(vehicle.transform);
				helicopter_camera.gameObject.SetActive(true);
			}
			if(cur_vehicle.type_vehicle == Vehicle.TypeVehicle.SpaceShip){
				space_ship_camera.SetTarget(vehicle.transform);
				space_ship_camera.gameObject.SetActive(true);
			}
		}else{
			free_look_camera.SetConfig(camera_config.free_look_config.pivot, camera_config.free_look_config.distance);
			free_look_camera.SetTarget(vehicle.transform);
			free_look_camera.gameObject.SetActive(true);
		}
	}
	public void SwitchOffCameras(){
		car_camera.gameObject.SetActive(false);
		aeroplane_camera.gameObject.SetActive(false);
		free_look_camera.gameObject.SetActive(false);
		helicopter_camera.gameObject.SetActive(false);
		space_ship_camera.gameObject.SetActive(false);
	}
	public bool PlayerInVehicle(Vehicle vehicle){
		if (vehicle == cur_vehicle) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Started by name from VehicleExplode, it waits the given seconds before handing over to the
	/// death flow.
	/// </summary>
	public IEnumerator DeathInVehicle(float time){
		yield return new WaitForSeconds( time );
		gui_manager.OnPlayerDeath();
		SwitchOffCameras();
		player_in_car = false;
		game_manager.Death();
	}
}
