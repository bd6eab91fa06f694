/*
 * When the object awakes, overwrites the global physics gravity with the inspector vector.
 */
using UnityEngine;

public class MapSetup : MonoBehaviour {

	public Vector3 gravity =  Vector3.down * 9.81f;

	void Awake() {
		Physics.gravity = gravity;
	}

	void Update()
	{
	}
}
