/*
 * Gathers projectile and explosion triggers over a short window, then resolves them once: the
 * highest-priority Projectile decides a correct or wrong colour hit scored through GameSettings,
 * point text and an explosion are shown, power-up and boss hooks run, and this target and the
 * projectile are destroyed. The window opens on the first trigger and Update fires
 * resolveCollisions when it closes.
 */
using UnityEngine;
using System.Collections;

public class TargetCollision : MonoBehaviour {
	public int waitForAdditionalCollisionsMS = 30;
	public AudioSource correctColorHitSound;
	public AudioSource wrongColorHitSound;
	public GameObject particleSystem;
	public GameObject pointText;
	public int pointValue = 100;
	private Camera cameraToLookAt;
	public MusicLoop musicLoopPowerupTrigger;
	public Boss boss;

	
	private float resolveCollisionsAt;

	private ArrayList collisionGameobjects = new ArrayList();


	void OnTriggerEnter(Collider collision)
	{
		// Zero means no window is open; at Time.time 10.0 with 30 ms it closes at 10.03.
		if(resolveCollisionsAt == 0)
		{
			resolveCollisionsAt = Time.time + waitForAdditionalCollisionsMS / 1000.0f;
		}
		// Other tags still open the window but add nothing to resolve.
		if(collision.gameObject.tag == "Projectile" || collision.gameObject.tag == "Explosion")
		{
			collisionGameobjects.Add(collision.gameObject);
		}


	}

	void Start()
	{
		cameraToLookAt = Camera.main;
	}
	
	void Update()
	{
		if(resolveCollisionsAt > 0 && resolveCollisionsAt <= Time.time)
		{
			// Reset first so triggers arriving later open a fresh window.
			resolveCollisionsAt = 0;
			resolveCollisions();
		}
	}
	
	
	
	private void resolveCollisions()
	{
		
		GameObject projectile = null;
		int priority = -1;
		// Destroyed objects are skipped; the highest collisionPriority wins, ties keep the first,
		// and starting at -1 lets priority 0 count.
		foreach(GameObject g in collisionGameobjects)
		{
			if(g != null && g.GetComponentInChildren<Projectile>() != null &&
				g.GetComponentInChildren<Projectile>().collisionPriority > priority)
			{
				projectile = g;
				priority = g.GetComponentInChildren<Projectile>().collisionPriority;

			}
		}
		
		if(projectile != null)
		{
			if(this.gameObject.tag == "Target")
			{
				PowerUp powerUp = gameObject.GetComponent<PowerUp>();
				if(powerUp != null && powerUp.isActivated == false)
				{
					// An inactive power-up ignores the hit and keeps the projectile.
					collisionGameobjects = new ArrayList();
					return;
				}
				GameObject text = Instantiate(pointText, this.gameObject.transform.position, this.gameObject.transform.rotation) as GameObject;
				Vector3 distanceToCam = cameraToLookAt.transform.position - text.transform.position;
				// Keeping only the vertical offset makes the text face the camera horizontally;
				// the 180 degree turn makes it readable.
				distanceToCam.x = distanceToCam.z = 0.0f;
				text.transform.LookAt(cameraToLookAt.transform.position - distanceToCam);
				text.transform.Rotate(0, 180, 0);
				TextMesh pointsMesh = text.GetComponentInChildren<TextMesh>();
				text.SetActive(false);

				int comboCount = 0;
				// Any hit on a power-up counts as correct whatever its colour.
				if(projectile.renderer.material.color.Equals(this.gameObject.renderer.material.color) || powerUp != null)
				{ 
					// Combo capped at 10, so pitch rises 0.05 per combo up to 1.5.
					comboCount = GameSettings.comboCounter < 10 ? GameSettings.comboCounter :  10;
					GameSettings.correctColorHit(pointValue, pointsMesh);
					if(correctColorHitSound != null)
					{
						correctColorHitSound.pitch = 1+(comboCount / 20.0f);
						correctColorHitSound.Play();
					}
					if(boss != null)
					{
						boss.orbiterHit(this);
					}
				}else
				{
					GameSettings.wrongColorHit(pointValue, pointsMesh);
					if(wrongColorHitSound != null)
					{
						wrongColorHitSound.Play();
					}					
				}
				
				if(this.particleSystem != null)
				{
					GameObject explosion = Instantiate(particleSystem, this.transform.position, this.transform.rotation) as GameObject;
					ParticleSystem particles = explosion.GetComponentInChildren<ParticleSystem>();
					particles.startColor = this.gameObject.renderer.material.color;
					// Integer division gives factor 1 for combos 0-4, 2 for 5-9, 3 at 10.
					particles.emissionRate *= (1+ comboCount / 5);
					particles.Play();
					Destroy(explosion, 2);
				}
				if(musicLoopPowerupTrigger != null && powerUp != null)
				{
					musicLoopPowerupTrigger.powerUpCollected(powerUp);
				}
				Destroy(this.gameObject);
			}
			
			// Only objects tagged Projectile are destroyed, so explosions survive; other target
			// tags let projectiles pass.
			if(this.gameObject.tag == "DestroysProjectile" || this.gameObject.tag == "Target" || this.gameObject.tag == "Boss")
			{
				if(projectile.tag == "Projectile")
				{
					Destroy(projectile);
				}
			}
		}
		// The list is emptied after every resolution.
		collisionGameobjects = new ArrayList();
	}
}
