/*
 * Each frame turns toward the main camera and scales by distance / 10 within 1 to 1.9; for example
 * 15 units gives 1.5.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour {

	private Transform m_Transform;

	private void Awake()
	{
		m_Transform = transform;
	}

	void Update () {
		try {
			var cam = Camera.main.transform;
			// Exceptions are swallowed, so a frame with no main camera does nothing.
			m_Transform.LookAt (cam);
			transform.localScale = Vector3.one * Mathf.Clamp(Vector3.Distance (transform.position, cam.transform.position) / 10f, 1f, 1.9f);
		} catch {}
	}
}
