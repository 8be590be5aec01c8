using UnityEngine;

public class Swarmer : MonoBehaviour {
	public float orbitSpeed = 5.0f;
	public float orbitRadius;
	public Vector3 orbitCenter;
	public Vector3 swarmingLocalPosition;
	
	// Update is called once per frame
	void Update () {
	}
}
