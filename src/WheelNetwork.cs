/*
 * Animates car wheel meshes on every client. The owner copies each wheel collider's world pose
 * onto its mesh. Other clients only spin the meshes about their local x axis, using the forward
 * speed the owner streams through OnPhotonSerializeView.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
// Синхронизация колес автомобилей

public class WheelNetwork : Photon.MonoBehaviour {
	private CarController car_controller;
	private Rigidbody m_Rigidbody;
	float		speed;
	float wheel_speed = 45f;
	void Awake () {
		car_controller = GetComponent<CarController>();
		m_Rigidbody = GetComponent<Rigidbody>();
	}

	void Update () {
		if(photonView.isMine){
			WheelRotationLocal();
		}else{
			WheelRotationNetwork();
		}
	}
	void WheelRotationNetwork(){
		// The rotation is speed × 45 × deltaTime degrees per frame, so 10 units per second turns a
		// wheel 450 degrees each second.
		car_controller.m_WheelMeshes[0].transform.Rotate(speed * wheel_speed * Time.deltaTime, 0, 0);
		car_controller.m_WheelMeshes[1].transform.Rotate(speed * wheel_speed * Time.deltaTime, 0, 0);
		car_controller.m_WheelMeshes[2].transform.Rotate(speed * wheel_speed * Time.deltaTime, 0, 0);
		if(!car_controller.back_two_wheel){
			car_controller.m_WheelMeshes[3].transform.Rotate(speed * wheel_speed * Time.deltaTime, 0, 0);
		}
	}
	void WheelRotationLocal(){
		if(car_controller.back_two_wheel){
			// With back_two_wheel only three wheels are posed, and the third gets rotation only
			// and keeps its mesh position.
			for(int i = 0; i < 3; i++){
				Quaternion quat;
				Vector3 position;
				car_controller.m_WheelColliders[i].GetWorldPose(out position, out quat);
				if(i > 1){
					car_controller.m_WheelMeshes[i].transform.rotation = quat;
				}else{
					car_controller.m_WheelMeshes[i].transform.position = position;
					car_controller.m_WheelMeshes[i].transform.rotation = quat;
				}
			}
		}else{
			for(int i = 0; i < 4; i++){
				Quaternion quat;
				Vector3 position;
				car_controller.m_WheelColliders[i].GetWorldPose(out position, out quat);
				car_controller.m_WheelMeshes[i].transform.position = position;
				car_controller.m_WheelMeshes[i].transform.rotation = quat;
			}
		}
	}
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info){
		if(stream.isWriting){
			// Sends the forward speed in the car's own frame, which is negative when reversing.
			stream.SendNext(transform.InverseTransformDirection(m_Rigidbody.velocity).z);
		}else{
			speed = (float)stream.ReceiveNext();
		}
	}
}
