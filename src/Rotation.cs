/*
 * Spins the object every frame about each enabled axis at speed degrees per second, in world or
 * local space; e.g. X and Y enabled with speed 90 applies Euler step (90,90,0)*deltaTime.
 */
using UnityEngine;

public class Rotation : MonoBehaviour {
	public bool rotateXAxis;
	public bool rotateYAxis = true;
	public bool rotateZAxis;
	public float speed = 1;
	public bool relativeToWorld = true;

	// Update is called once per frame
	void Update () {
		
		int xAxis = rotateXAxis ? 1 : 0;
		int yAxis = rotateYAxis ? 1 : 0;
		int zAxis = rotateZAxis ? 1 : 0;
		if(relativeToWorld)
		{
			transform.Rotate(new Vector3(xAxis, yAxis, zAxis) * speed * Time.deltaTime, Space.World);
		}else{
			transform.Rotate(new Vector3(xAxis, yAxis, zAxis) * speed * Time.deltaTime, Space.Self);
		}
	}
}
