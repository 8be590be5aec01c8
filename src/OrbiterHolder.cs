/*
 * Keeps up to maxOrbiters Swarmer objects at evenly spaced slots on a circle of orbitRadius in
 * this object's local YZ plane. addOrbiter fills the first free slot and parents the swarmer here.
 * Update eases each one toward its slot, or after collapse toward the centre, destroying each one
 * once it is within 0.1 units. Start builds the slot arrays, so the other methods depend on it
 * having run.
 */
using UnityEngine;

public class OrbiterHolder : MonoBehaviour {

	public float orbitRadius = 5.0f;
	public int currentOrbiters;
	public int maxOrbiters = 3;
	private bool collapseOrbiters = false;
	private Swarmer[] orbiters;
	private Vector3[] orbitPositions;

	// Use this for initialization
	void Start () {
		orbiters = new Swarmer[maxOrbiters];
		orbitPositions = new Vector3[maxOrbiters];
		for(int i = 0; i < maxOrbiters; i++){
			// With maxOrbiters 3 the angles are 0, 2π/3 and 4π/3, and slot 0 sits at (0, 0,
			// orbitRadius).
			float angle = (2 * Mathf.PI * i) / maxOrbiters;
			orbitPositions[i] = new Vector3(0, Mathf.Sin(angle) * orbitRadius, Mathf.Cos(angle) * orbitRadius);
		}
	}
	
	// Update is called once per frame
	void Update () {
		for(int i = 0; i < maxOrbiters; i++){
			Swarmer orbiter = orbiters[i];
			if(orbiter != null){
				if(collapseOrbiters){
					// Lerp moves a fixed fraction each frame, so the orbiter only approaches the
					// centre and never reaches it, hence the 0.1 threshold.
					orbiter.transform.localPosition = Vector3.Lerp(orbiter.transform.localPosition, Vector3.zero, Time.deltaTime * 5.7f);
					if((orbiter.transform.localPosition - Vector3.zero).magnitude <= 0.1f){
						orbiterDestroyed(orbiter);
						Destroy(orbiter.gameObject);
						collapseOrbiters = false;
						// The collapse continues while any slot is still filled.
						foreach(Swarmer o in orbiters){
							if(o != null){
								collapseOrbiters = true;
								break;
							}
						}
					}
				}
				else
					orbiter.transform.localPosition = Vector3.Lerp(orbiter.transform.localPosition, orbiter.swarmingLocalPosition, Time.deltaTime);
			}
		}
	}
	
	public void collapse(){
		collapseOrbiters = true;
		foreach(Swarmer orbiter in orbiters){
			if(orbiter != null){
				orbiter.gameObject.tag = "BossSwarmer";
			}
		}
		if(currentOrbiters == 0)
			collapseOrbiters = false;
	}

	public void addOrbiter(Swarmer swarmer){
		// When every slot is taken the swarmer is ignored and is not parented here.
		if(currentOrbiters < maxOrbiters){
			currentOrbiters++;
			for(int i = 0; i < maxOrbiters; i++){
				if(orbiters[i] == null){
					orbiters[i] = swarmer;
					swarmer.swarmingLocalPosition = orbitPositions[i];
					swarmer.transform.parent = this.transform;
					swarmer.gameObject.tag = "Target";
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// An unknown swarmer leaves currentOrbiters unchanged.
	/// </summary>
	public void orbiterDestroyed(Swarmer swarmer){
		for(int i = 0; i < maxOrbiters; i++){
			if(orbiters[i] == swarmer){
				currentOrbiters --;
				orbiters[i] = null;
				break;
			}
		}
	}
}
