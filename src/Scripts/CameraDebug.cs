using UnityEngine;

public class CameraDebug : MonoBehaviour {
	
	
	public GameObject local;
	public float zoomLevel;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Offsets local by zoomLevel along its own forward, expressed in this object's axes.
		local.transform.localPosition = zoomLevel * transform.InverseTransformDirection(local.transform.forward);	
	}
}
