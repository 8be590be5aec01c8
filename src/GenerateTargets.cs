/*
 * Spawns clusters of targets, or a single power-up, as children of this object at random
 * directions on a sphere of radius GameSettings.targetDistanceRadius around it, and can pull every
 * child into one point and destroy it. Update drives everything: any collapse runs first, then
 * spawning runs only while musicLoop.currentSequence is non-null. A regular cluster holds one
 * object per entry of the sequence's targetSequence, each coloured and scored from its matching
 * Target. generatePowerUp and collapseAllTargets only set flags that the next Update acts on.
 */
using UnityEngine;
using System.Collections;

public class GenerateTargets : MonoBehaviour {
	public GameObject target;
	public MusicLoop musicLoop;
	public float spawnFrequencyInS = 5;
	public int maxTargets = 10;
	public float angleWidth = 120;
	public float angleHeight = 70;
	public bool generateTargets = true;
	public float nextSpawn;

	private bool collapseTargets;
	private Vector3 collapsePoint;
	private bool spawnPowerUp;
	private GameObject powerUp;


	public void generatePowerUp(GameObject powerUp)
	{
		this.powerUp = powerUp;
		spawnPowerUp = true;
	}

	public void collapseAllTargets(Vector3 point)
	{
		collapsePoint = point;
		collapseTargets = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(collapseTargets)
		{
			Transform[] objects = GetComponentsInChildren<Transform>();
			foreach (Transform child in objects)
			{
				//Don't destroy us all
				if(child != this.transform)
				{
					// Lerp by deltaTime*3 closes about 5% of the gap per frame at 60 fps, so the
					// approach slows down and needs the 0.1 threshold below to finish.
					child.position = Vector3.Lerp(child.position, collapsePoint, Time.deltaTime * 3);
					float distance = (child.position - collapsePoint).magnitude;
					if(distance < 1)
					{
						// Inside one unit the scale shrinks with distance, e.g. 0.5 units away
						// gives scale 0.5.
						child.localScale = new Vector3(distance, distance, distance);
					}
					if(distance <= 0.1f)
					{
						Destroy(child.gameObject);
					}
				}
			}
			// Destroy is deferred to the end of the frame, so the flag clears on a later frame.
			if(transform.childCount == 0)
			{
				collapseTargets = false;
			}
		}

		if(musicLoop.currentSequence != null)
		{
			// A pending power-up skips the timer, the generateTargets switch and the cap; the cap
			// is checked before spawning, so one cluster can push the count above maxTargets.
			if(spawnPowerUp || ((generateTargets && Time.time >= nextSpawn) && this.transform.childCount < maxTargets))
			{
				int objectCountToCreate = musicLoop.currentSequence.targetSequence.Count;
				GameObject objectToUse = target;
				if(spawnPowerUp)
				{
					objectCountToCreate = 1;
					objectToUse = powerUp;
				}else{
						// Only regular clusters restart the timer.
						nextSpawn = Time.time + spawnFrequencyInS;
				}

				bool retry = true;
				
				ArrayList gameObjectPositions = new ArrayList();
				float distance = GameSettings.targetDistanceRadius;

				float theta=0;
				float phi=0;
				float thetaOverlap=0;
				float phiOverlap=0;
				while(retry)
				{
					retry = false;
					// With angleWidth 120 this gives -60 to 60 degrees, in radians.
					theta = ((Random.value * angleWidth) - (angleWidth/2)) * Mathf.PI / 180;
					// Centred on 270 degrees, e.g. 235 to 305 with angleHeight 70; at phi 270 and
					// theta 0 the point lies at -x of this object, level with it.
					phi = (270 - ((Random.value * angleHeight) - (angleHeight/2))) * Mathf.PI / 180;
					thetaOverlap = 0;
					phiOverlap = 0;
					// Random.Range(-1,2) yields -1, 0 or 1, so this rerolls until the cluster
					// steps along at least one axis and members don't stack.
					while(phiOverlap == 0 && thetaOverlap == 0)
					{
						thetaOverlap = Random.Range(-1,2) * 5 * Mathf.PI / 180;
						phiOverlap = Random.Range(-1,2) * 5 * Mathf.PI / 180;
					}
					
					// A step along one axis only is stretched to 7.5 degrees; diagonal steps keep
					// 5 per axis.
					if(thetaOverlap == 0 || phiOverlap == 0)
					{
						phiOverlap *= 1.5f;
						thetaOverlap *= 1.5f;
					}
					
					for(int i=0; i<objectCountToCreate; i++)
					{
						Vector3 objectPosition = sphericalToCartesian((theta + (i * thetaOverlap)), phi + (i * phiOverlap), distance);
						
						// First check if point is within objects radius to prevent collision
						if(Physics.CheckSphere(objectPosition, objectToUse.GetComponent<SphereCollider>().radius))
						{
							// One overlap discards the whole cluster and retries from a new random
							// start, with no retry limit.
							retry = true;
							gameObjectPositions = new ArrayList();
							break;
						}
						else{
							gameObjectPositions.Add(objectPosition);
						}
					}
				}
				
				// j walks targetSequence in the order the positions were generated.
				int j=0;
				foreach(Vector3 position in gameObjectPositions)
				{
					
					GameObject go = Instantiate(objectToUse, position, objectToUse.transform.rotation) as GameObject;
					go.transform.parent = this.transform;
					if(!spawnPowerUp)
					{
						Target target = (Target)musicLoop.currentSequence.targetSequence[j];
						go.renderer.material.color = target.color;
					
						Light light = go.GetComponentInChildren<Light>();
						if(light != null)
						{
							light.color = target.color;
						}
						
						go.GetComponentInChildren<TargetCollision>().pointValue = target.points;
					}else
					{
						// Power-ups are handed to musicLoop instead of getting a colour and score.
						musicLoop.addGeneratedPowerUp(go.GetComponent<PowerUp>());
					}
					j++;
				}
				if(spawnPowerUp)
				{
					// Cleared after spawning so only one power-up is made per request.
					spawnPowerUp = false;
				}
			}
		}
	}
	
	public void clearAllTargets()
	{
		// Zero lets the next Update spawn at once, when a sequence is set.
		nextSpawn = 0;
		generateTargets = true;
		
		Transform[] objects = GetComponentsInChildren<Transform>();
		foreach (Transform child in objects)
		{
			//Don't destroy us all
			if(child != this.transform)
			{
				Destroy(child.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Y is the polar axis: x = cos(theta)sin(phi)r, y = cos(phi)r, z = sin(theta)sin(phi)r, offset
	/// by this object's position.
	/// </summary>
	private Vector3 sphericalToCartesian(float theta, float phi, float radius)
	{
		return new Vector3(transform.position.x + Mathf.Cos(theta) * Mathf.Sin(phi) * radius,
			transform.position.y + Mathf.Cos(phi) * radius,
		    transform.position.z + Mathf.Sin(theta) * Mathf.Sin(phi) * radius);
	}
}
