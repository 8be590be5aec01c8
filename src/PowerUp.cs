/*
 * Holds a power-up's sequence jump and beats, and switches its look between the colour read at
 * Start and gray; deactivate also destroys it, and isActivated is what TargetCollision checks
 * before scoring a hit.
 */
using UnityEngine;

public class PowerUp : MonoBehaviour {
	public int advanceToSequence = 1;
	public int[] availableOnBeat = new int[]{14, 15};

	private Color color;
	public bool isActivated;

	public AudioSource spawnSound;
	

	// Use this for initialization
	void Start () {
		// Only the first child renderer's colour is kept; activate paints it onto every renderer.
		color = GetComponentInChildren<Renderer>().material.color;
	}


	public void deactivate()
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer renderer in renderers)
		{
			renderer.material.color = Color.gray;		
		}
		isActivated = false;
		Destroy(this.gameObject);
	}

	public void activate()
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer renderer in renderers)
		{
			renderer.material.color = color;		
		}
		isActivated = true;
	}


}
