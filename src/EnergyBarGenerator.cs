/*
 * Lays out `elements` clones of the `enegeryElement` template side by side along the z axis,
 * centred on this object. Each frame it eases every clone's z scale and position toward how much
 * of the energy ratio that clone covers. The ratio arrives through setEnergyPercentage, and Update
 * reads it on every frame.
 */
using UnityEngine;

public class EnergyBarGenerator : MonoBehaviour {

	public GameObject enegeryElement;
	public float gapBetweenElements;
	public int elements;

	private float eleHeight;
	private float eleWidth;
	private float ratio;
	private GameObject[] energyBarElements;

	void Start () {
		energyBarElements = new GameObject[elements];

		eleHeight = enegeryElement.transform.localScale.y;
		eleWidth = enegeryElement.transform.localScale.z;

		// Centre of the first clone, chosen so the row is centred; one step is eleWidth*10 + gap.
		// With 4 elements, width 0.1 and gap 0 the step is 1 and the start is -1.5, giving -1.5,
		// -0.5, 0.5 and 1.5.
		float absPos = -( eleWidth  * 10 + gapBetweenElements ) * ( ( elements / 2f) - 0.5f );

		for(int i = 0; i < elements; i++) {
			GameObject clone = (GameObject)Instantiate(enegeryElement);
			clone.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z + absPos);
			clone.transform.rotation = this.transform.rotation;
			clone.transform.parent = this.transform;

			energyBarElements[i] = clone;
			absPos = absPos + ( eleWidth  * 10 + gapBetweenElements );
		}
	}
	

	void Update () {
		for(int i = 0; i < energyBarElements.GetLength(0); i++) {
			GameObject o = energyBarElements[i];
			if(o != null) {
				// How full segment i is. With ratio 0.55 and 10 elements r = 5.5 - i, so segments
				// 0 to 4 clamp to 1, segment 5 gets 0.5 and the rest clamp to 0.
				float r = ratio * elements - i;
				if ( r > 1 ) {
					r = 1;
				} else if ( r < 0 ) {
					r = 0;
				}

				o.transform.localScale = Vector3.Lerp ( o.transform.localScale, new Vector3(o.transform.localScale.x, eleHeight, r * eleWidth), Time.deltaTime * 5);
				// The target centre is i + r/2 - 0.5 steps past the first slot. At r = 1 this
				// matches the Start layout, and at r = 0 it sits half a step lower along z, so an
				// emptying segment collapses toward its lower-z side.
				o.transform.localPosition = Vector3.Lerp ( o.transform.localPosition, new Vector3(o.transform.localPosition.x, o.transform.localPosition.y, 
					-( eleWidth  * 10 + gapBetweenElements ) * ( ( elements / 2f) - 0.5f ) +  ( eleWidth  * 10 + gapBetweenElements ) * ( i + r/2 - 0.5f)), Time.deltaTime * 5);
			}
		}
	}

	public void setEnergyPercentage( float energyRatio ) {
		ratio = energyRatio;
	}

}
