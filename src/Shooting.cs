/*
 * Fires projectiles, lasers or explosion spheres on the beat, scheduled against General.millies.
 * Each frame it plays the sound soundOffsetBeforeShotMS ahead of a shot, spawns a projectile once
 * the shot time passes, and moves live projectiles, steering homing ones. Projectiles are turned
 * into growing explosion spheres or removed at distance limits, and the turret's slide in and out
 * and its shot indicator are animated. Shots repeat on the beat grid while isShooting is set, or
 * fire once after shoot(); appear, disappear, vanish and indicateNextShot are called from outside.
 */
using UnityEngine;
using System;
using System.Collections;

public class Shooting : MonoBehaviour {

	public int shootEveryXBeats = 1;
	public int shotOffsetInBeats;
	public int soundOffsetBeforeShotMS;

	public GameObject directionReferenceCamera;
	public GameObject positionReferenceCamera;
	public float bpmIndependenetProjectileSpeed;
	public float timeToReachTargetInBeats = 0.5f;
	public Color projectileColor;
	public float appearanceAnimationLength = 1f;
	public float appearanceAnimationDuration = 0.5f;
	public bool isLaser;
	public int collisionPriority = 10;
	public bool visible;
	public AudioSource appearanceSound;
	public float explosionRadius = 10f;
	public float explosionSpeed = 1.1f;

	public GameObject projectile;
	public AudioSource sound;
	public GameObject explosionSphere;

	private ArrayList projectiles = new ArrayList();
	private ArrayList destroyedProjectiles = new ArrayList();
	private ArrayList destroyedExplosions = new ArrayList();
	private ArrayList explosionSpheres = new ArrayList();
	/// <summary>
	/// Projectiles beyond twice the target radius are destroyed: 40 units by default.
	/// </summary>
	private float destructionTreshold = GameSettings.targetDistanceRadius * 2;
	/// <summary>
	/// Absolute millies times of the next sound and the next shot.
	/// </summary>
	private long nextSoundStarts, nextShotStarts;

	public bool isShooting = true;
	private bool externalShootInitiated = false;
	private bool animateDisappear;
	float shotIndicationStarted = -1;
	float nextShotIndicatedIn = -1;

	private Vector3 battlePosition, hiddenPosition;
	private GameObject laserInstance;
	private GameObject shotIndicator;
	private Vector3 indicatorInitialPos;
	private float indicatorMaxScale;

	public bool isBendedLaser;
	public int lineSegments = 10;
	public float homingRotationSpeed = 1;
	public bool isHomingMissile = false;
	private LineRenderer lineRenderer;

	void Awake() {
		// The line runs from the turret's origin to a point 1.2x the target radius ahead of the
		// camera, converted into local space.
		if ( isBendedLaser || isHomingMissile ) {
			lineRenderer = this.GetComponent<LineRenderer>();
			lineRenderer.SetPosition( 0, new Vector3( 0, 0, 0));
			lineRenderer.SetPosition( 1, this.transform.InverseTransformPoint( 
				directionReferenceCamera.transform.forward * GameSettings.targetDistanceRadius * 1.2f + 
				directionReferenceCamera.transform.position 
				));
		}

		battlePosition = this.transform.localPosition;
		// The hidden spot is appearanceAnimationLength units along local x from the battle
		// position.
		hiddenPosition = battlePosition + new Vector3(appearanceAnimationLength, 0, 0);
		projectileColor = projectile.renderer.material.color;

		if(!visible) {
			vanish();
		}

		foreach(Transform t in this.GetComponentsInChildren<Transform>()) {
			if( t.gameObject.tag == "ShotIndicator") {
				shotIndicator = t.gameObject;
				indicatorMaxScale = t.localScale.z;
				// The indicator starts at zero z scale; indicateNextShot grows it back to its
				// original scale.
				t.localScale = new Vector3( t.localScale.x, t.localScale.y, 0);
				indicatorInitialPos = t.localPosition;
				break;
			}
		}


		// The first shot lands shotOffsetInBeats after the start, with its sound that many ms
		// earlier.
		nextSoundStarts = GameSettings.convertBeatToMS(shotOffsetInBeats) - soundOffsetBeforeShotMS;
		nextShotStarts = GameSettings.convertBeatToMS(shotOffsetInBeats);
	}
	

	
	// Update is called once per frame
	void Update () {
		if ( General.millies >= nextSoundStarts ) {
			if( externalShootInitiated || isShooting ) {
				// Snaps millies down to the last multiple of the shot interval, then adds one
				// interval and the offset. For a 1-beat interval of 444 ms, offset 0, millies 1000
				// and a 100 ms lead: 1000 - 112 + 444 - 100 = 1232.
				nextSoundStarts = GameSettings.convertBeatToMS(shotOffsetInBeats) + General.millies - ( General.millies % GameSettings.convertBeatToMS(shootEveryXBeats)) + GameSettings.convertBeatToMS(shootEveryXBeats) - soundOffsetBeforeShotMS;

				if( sound != null && sound.enabled ) {
					sound.Play();
				}

				// A one-off external shot plays its sound once; the sound waits until shoot()
				// schedules it again.
				if(externalShootInitiated && !isShooting) {
					nextSoundStarts = long.MaxValue;
				}
			}
		}
		
		if ( General.millies >= nextShotStarts ) {
			if( isShooting || externalShootInitiated ) {
				// The external request is consumed by this one shot.
				externalShootInitiated = false;
				nextShotStarts = GameSettings.convertBeatToMS(shotOffsetInBeats) + General.millies - ( General.millies % GameSettings.convertBeatToMS(shootEveryXBeats)) + GameSettings.convertBeatToMS(shootEveryXBeats);
				
				// A laser exists once at a time; a new one spawns only after stopLaser destroys
				// the old one.
				if( !isLaser || laserInstance == null ) {
					if( !isBendedLaser ) {
						GameObject projectileInstance = (GameObject)Instantiate(projectile, this.transform.position, this.transform.rotation);
						// Aims at the point targetDistanceRadius ahead of the camera; the two
						// local rotations re-orient the model, and movement later runs along its
						// local y.
						projectileInstance.transform.rotation = Quaternion.LookRotation( directionReferenceCamera.transform.forward * GameSettings.targetDistanceRadius + directionReferenceCamera.transform.position - this.transform.position );
						projectileInstance.transform.Rotate(new Vector3(0, 0, 90), Space.Self);
						projectileInstance.transform.Rotate(new Vector3(90, 0, 0), Space.Self);
						projectileInstance.renderer.material.color = projectileColor;
						Projectile p = projectileInstance.AddComponent<Projectile>();
						p.collisionPriority = collisionPriority;
						if( !isLaser ) {
							projectiles.Add(projectileInstance);
						
						} else {
							// A laser is shifted by its own y scale along local y and parented so
							// it moves with the turret; it is not added to the moving list.
							projectileInstance.transform.Translate(new Vector3(0, 1f, 0) * projectileInstance.transform.localScale.y, Space.Self);
							projectileInstance.transform.parent = this.transform;
							laserInstance = projectileInstance;
						}
					}
				}
			}
			
		}


		// Update Projectiles
		destroyedProjectiles.Clear();
		foreach(GameObject projectileInstance in projectiles) {
			if(projectileInstance != null) {

				float distance = (projectileInstance.transform.position - this.transform.position).magnitude;

				// Steers only inside the target radius, turning homingRotationSpeed degrees per
				// frame about the axis perpendicular to local y and the offset from the aim point.
				// The Equals check skips an offset exactly along local y, where that cross product
				// is zero.
				if(isHomingMissile && distance < GameSettings.targetDistanceRadius) {
					Vector3 directionToHomingTarget = projectileInstance.transform.InverseTransformDirection( projectileInstance.transform.position - 
						(directionReferenceCamera.transform.forward * GameSettings.targetDistanceRadius * 1.2f + 
						directionReferenceCamera.transform.position )
						);

					Vector3 normalized = directionToHomingTarget.normalized;
					if ( !normalized.Equals ( new Vector3( 0,1,0 ) ) ) {
						projectileInstance.transform.Rotate( 
							Vector3.Cross ( directionToHomingTarget, new Vector3(0,1,0)  ),
							homingRotationSpeed, 
							Space.Self
							);
					}

				}

				float speed;
				// Zero means the speed follows the tempo: with the default 0.5 beats, 90 units per
				// second.
				if(bpmIndependenetProjectileSpeed == 0) {					
					speed = GameSettings.convertSpeedInBeatsToSpeedInS( timeToReachTargetInBeats );
				} else {
					speed = bpmIndependenetProjectileSpeed;
				}
				projectileInstance.transform.Translate(new Vector3(0, 1f, 0) * Time.deltaTime * speed, Space.Self);

				// At the target radius the projectile is replaced by an explosion sphere with the
				// same colour and collision priority.
				if( explosionSphere != null && distance >= GameSettings.targetDistanceRadius ) {
					GameObject exs = (GameObject)Instantiate(explosionSphere, projectileInstance.transform.position, projectileInstance.transform.rotation);
					exs.renderer.material.color = projectileColor;
					Projectile pr = exs.AddComponent<Projectile>();
					pr.collisionPriority = collisionPriority;
					explosionSpheres.Add(exs);
					Destroy(projectileInstance);
					destroyedProjectiles.Add(projectileInstance);
				}

				if( distance > destructionTreshold ) {
					Destroy(projectileInstance);
					destroyedProjectiles.Add(projectileInstance);
				}

			
			} else {
				// Entries destroyed elsewhere are dropped as well. Removal waits until after the
				// loop because an ArrayList can't change during foreach.
				destroyedProjectiles.Add(projectileInstance);
			}
		}
		foreach(GameObject projectileInstance in destroyedProjectiles) {
			projectiles.Remove(projectileInstance);
		}


		//Update explosions
		destroyedExplosions.Clear();
		foreach(GameObject exs in explosionSpheres) {
			// Each axis grows by explosionSpeed per second until the x scale reaches
			// explosionRadius; from scale 0 with the defaults that takes about 9 s.
			exs.transform.localScale = new Vector3(exs.transform.localScale.x + explosionSpeed * Time.deltaTime, exs.transform.localScale.y + explosionSpeed * Time.deltaTime, exs.transform.localScale.z + explosionSpeed * Time.deltaTime);
			if(exs.transform.localScale.x >= explosionRadius) {
				destroyedExplosions.Add(exs);
				Destroy(exs);
			}
		}
		foreach(GameObject exs in destroyedExplosions) {
			explosionSpheres.Remove(exs);
		}


		// Udate Animations
		if( visible && battlePosition != this.transform.localPosition ) {
			// While visible, the turret eases back to its battle spot; disappear() eases it to the
			// hidden spot, while vanish() jumps there.
			this.transform.localPosition = Vector3.Lerp (this.transform.localPosition, battlePosition, appearanceAnimationDuration * Time.deltaTime);
			animateDisappear = false;
		} else if (animateDisappear) {
			this.transform.localPosition = Vector3.Lerp (this.transform.localPosition, hiddenPosition, appearanceAnimationDuration * Time.deltaTime);
		}
		
		if (shotIndicationStarted > -1 && shotIndicator != null) {
			float percentage = 0;
			// The fraction of the indicated wait that has elapsed; a zero wait leaves it at 0.
			// Past 1 it resets and the indication stops.
			if(nextShotIndicatedIn != 0) {
				percentage = (Time.time - shotIndicationStarted) / nextShotIndicatedIn;
			}

			if(percentage > 1) {
				percentage = 0;
				shotIndicationStarted = -1;
			}

			// The z offset shrinks from 5x max scale to zero as the scale grows to max; at 50% the
			// offset is 2.5x and the scale 0.5x.
			shotIndicator.transform.localPosition = new Vector3( indicatorInitialPos.x + indicatorMaxScale * 5 - percentage * indicatorMaxScale * 5, indicatorInitialPos.y, indicatorInitialPos.z);
			shotIndicator.transform.localScale = new Vector3(shotIndicator.transform.localScale.x, shotIndicator.transform.localScale.y, indicatorMaxScale * percentage);
		}

		if(!visible) {
			disableLine ();
		}

	}

	public void enableLine() {
		if(lineRenderer != null) {
			lineRenderer.enabled = true;
		}
	}

	public void disableLine() {
		if(lineRenderer != null) {
			lineRenderer.enabled = false;
		}
	}

	public void shoot() {
		externalShootInitiated = true;
		if(lineRenderer != null) {
			lineRenderer.enabled = true;
		}

		// Sound now and the shot soundOffsetBeforeShotMS later, off the beat grid.
		nextShotStarts = General.millies + soundOffsetBeforeShotMS;
		nextSoundStarts = General.millies;
	}

	public void stopLaser() {
		if ( laserInstance != null ) {
			Destroy ( laserInstance );
		}

		if(lineRenderer != null) {
			lineRenderer.enabled = false;
		}
	}

	public void appear() {
		visible = true;
		if(appearanceSound != null ) {
			appearanceSound.Play();
		}
	}

	public void vanish() {
		visible = false;
		this.transform.localPosition = hiddenPosition;
	}

	public void disappear() {
		visible = false;
		animateDisappear = true;
	}

	/// <summary>
	/// The indicator fills over inSeconds starting now.
	/// </summary>
	public void indicateNextShot( float inSeconds ) {
		shotIndicationStarted = Time.time;
		nextShotIndicatedIn = inSeconds;
	}
}
