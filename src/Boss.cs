/*
 * Runs the boss fight as a stage machine. setStage is entered from outside at SuspenseBeforeIntro
 * and then moves itself forward through Invoke calls timed in beats: suspense, rush-in, orbiting,
 * shockwave and back, vulnerable after a combo, then dying and gone. Update does the per-frame
 * work that the stage and flags ask for, such as the approach, the shockwave countdown, the
 * scattering parts, the growing ring, swarmer movement and a jitter. Swarmers are spawned around
 * the boss and handed to the orbiter holder. Hits change MusicLoop's current sequence and the
 * GameSettings timings, and resetGameSettings restores everything at the end.
 */
using UnityEngine;
using System.Collections;

public class Boss : MonoBehaviour
{
	/// <summary>
	/// Only setStage changes the stage and runs its one-time setup. Update adds per-frame behaviour
	/// for Intro, Orbiting and Dying.
	/// </summary>
	public enum Stage
	{
		SuspenseBeforeIntro,
		Intro,
		Orbiting,
		Vulnerable,
		Shockwave,
		Dying,
		Gone,
	}

	public AudioSource musicSuspense;
	public AudioSource musicIntro;
	public AudioSource musicLoop0;
	public AudioSource musicLoop1;
	public AudioSource musicLoop2;
	public AudioSource musicLoop3;
	public AudioSource musicLoop4;
	public AudioSource shockwaveSound;
	public AudioSource damageSound;
	public AudioSource destructionSound;
	/// <summary>
	/// Filled in Awake so that a hit can pick a track by remaining health. Index 0 is the track
	/// installed when the intro starts.
	/// </summary>
	AudioSource[] musicLoops;

	GameObject bossObject;
	/// <summary>
	/// Local poses of the BossParts children, captured in Awake in hierarchy order, so that
	/// resetGameSettings can put the parts back after Dying scatters them.
	/// </summary>
	Vector3[] bossPartsNormalPositions;
	Quaternion[] bossPartsNormalRotations;

	public GameObject swarmer;
	public int minSwarmers = 4;
	public int maxSwarmers = 60;
	public float swarmerRadius = 4.0f;
	public float swarmerSpeed = 5.0f;
	
	/// <summary>
	/// Swarmers owned by the boss. refillOrbiters takes entries from the front, and Dying and
	/// resetGameSettings destroy the rest.
	/// </summary>
	ArrayList swarmers = new ArrayList();
	Color orbiterColor;
	Color defaultColor;

	/// <summary>
	/// Base glow of the first camera GlowEffect. makeGlowIntense adds 2 to it on every collected
	/// glow and makeGlowNormal restores it.
	/// </summary>
	float camGlowIntensity;
	ArrayList glows;

	public MusicLoop musicLoop;
	public int beatsBetweenMissileShots = 4;

	// health and hitpoints
	int health;
	public int maxHealth = 5;
	bool collapseSwarmers = false; // needed to animate after hitting the boss
	/// <summary>
	/// Set on entering Orbiting and when the shockwave ring passes scale 4. Update checks the
	/// collapse first, so a pending collapse wins over an expansion.
	/// </summary>
	bool expandSwarmers = false;

	public int pointScorePerHit = 1000;

	public float glitch = 1.0f;
	public Stage stage = Stage.Gone;

	public float introAppearanceSpeed = 10.0f;
	Vector3 battlePosition;

	ParticleSystem particles;

	public OrbiterHolder orbiterHolder;
	private float rotationSpeed; // used for dynamically changing the speed		
	private float originalRotationSpeed;
	private int originalMaxSwarmers;
	private float originalOrbiterRotationSpeed;
	/// <summary>
	/// Absolute Time.time of the next shockwave, set from nextShockwaveDeltaTime each time Orbiting
	/// starts.
	/// </summary>
	private float nextShockwaveAtTime = -1.0f;
	/// <summary>
	/// Beat window before the shockwave in which the swarmers flicker. It is reset to 8 on entering
	/// Orbiting and halved after each flicker, so flickers come at about 8, 4, 2 and 1 beats before
	/// the wave.
	/// </summary>
	private float flickerEveryBeat;
	private float nextShockwaveDeltaTime;
	public int enegeryReductionWithShockwave;
	public GameObject shockwaveTemplate; // needed for the boss's shockwave attack animation
	private GameObject shockwaveInstance;
	/// <summary>
	/// Scale at which the shockwave ring is destroyed.
	/// </summary>
	private float shockwaveMaxScale = GameSettings.targetDistanceRadius * 2.0f;
	private bool bigShockwave;

	/// <summary>
	/// Caches objects found by name and tag, plus the starting speeds, so that later stages can
	/// restore or scale them. At least one MainCamera-tagged object needs a GlowEffect, because
	/// glows[0] is read.
	/// </summary>
	void Awake()
	{
		bossObject = GameObject.Find("BossParts");
		int k = 0;
		bossPartsNormalPositions = new Vector3[6];
		bossPartsNormalRotations = new Quaternion[6];
		foreach (Transform go in bossObject.GetComponentsInChildren<Transform>())
		{
			// GetComponentsInChildren includes BossParts itself, so it is skipped to keep k
			// counting child parts only.
			if (go != bossObject.transform)
			{
				bossPartsNormalPositions[k] = go.localPosition;
				bossPartsNormalRotations[k] = go.localRotation;
				k++;
			}
		}

		originalRotationSpeed = GetComponent<Rotation>().speed;
		rotationSpeed = originalRotationSpeed;
		originalMaxSwarmers = maxSwarmers;
		originalOrbiterRotationSpeed = orbiterHolder.GetComponent<Rotation>().speed;

		// setStage(Gone) shifts the boss 20 units along -x, and Intro eases it back to this spot.
		battlePosition = transform.position;
		orbiterHolder.transform.position = transform.position;
		// right now the sides have the default color
		defaultColor = GameObject.Find("Side1").renderer.material.color;
		
		GameObject[] cameras = GameObject.FindGameObjectsWithTag("MainCamera");
		glows = new ArrayList();
		foreach (GameObject cam in cameras)
		{
			if (cam.GetComponent<GlowEffect>() != null)
			{
				glows.Add(cam.GetComponent<GlowEffect>());
			}
		}
		camGlowIntensity = ((GlowEffect)glows[0]).glowIntensity;

		particles = GameObject.Find("ImplosionParticles").GetComponent<ParticleSystem>();

		musicLoops = new AudioSource[5];
		musicLoops[0] = musicLoop0;
		musicLoops[1] = musicLoop1;
		musicLoops[2] = musicLoop2;
		musicLoops[3] = musicLoop3;
		musicLoops[4] = musicLoop4;
	}

	void Update()
	{
		if (stage == Stage.Intro)
		{
			// Each frame covers deltaTime * introAppearanceSpeed of the remaining distance. At 60
			// fps and speed 10 that is about a sixth, so the boss slows as it arrives.
			transform.position = Vector3.Lerp(transform.position, battlePosition, Time.deltaTime * introAppearanceSpeed);
		}
		else if(stage == Stage.Orbiting)
		{
			if(Time.time >= nextShockwaveAtTime)
			{
				setStage(Stage.Shockwave);
			}
			else if (!flickering && nextShockwaveAtTime - Time.time < GameSettings.convertBeatToMS(flickerEveryBeat) / 1000.0f)
			{
				// Flickers once the time left drops below flickerEveryBeat beats. The flickering
				// flag blocks repeats until swarmersGoNormal clears it 0.1 s later.
				flickerSwarmers();
				flickerEveryBeat /= 2.0f;
				flickering = true;
			}
		}
		else if (stage == Stage.Dying)
		{
			// Each part flies outward in world space along its rest offset, at ten offsets a
			// second. It also spins by an amount that grows with its index.
			int i = 0;
			foreach (Transform go in bossObject.GetComponentInChildren<Transform>())
			{
				if (go != bossObject.transform)
				{
					go.Translate(bossObject.transform.TransformDirection(bossPartsNormalPositions[i]) * Time.deltaTime * 10.0f, Space.World);
					go.Rotate(new Vector3(1.5f * i + 1.0f, 3.0f * i + 1.0f, i * i), Space.Self);
					i++;
				}
			}
		}

		// animate shockwave!
		if (shockwaveInstance != null)
		{
			if (bigShockwave)
			{
				// Growth is relative to the current size. The big wave grows by 2*deltaTime and
				// the knock-off wave by 1*deltaTime, so at 60 fps a big wave grows about 3.3% per
				// frame.
				shockwaveInstance.transform.localScale = shockwaveInstance.transform.localScale * (1.0f + 2.0f * Time.deltaTime);
			}
			else
			{
				shockwaveInstance.transform.localScale = shockwaveInstance.transform.localScale * (1.0f + 1.0f * Time.deltaTime);
			}

			// From scale 4 the swarmers start moving back out while the wave is still growing.
			if (shockwaveInstance.transform.localScale.x >= 4.0f)
			{
				expandSwarmers = true;
			}
			if (shockwaveInstance.transform.localScale.x >= shockwaveMaxScale)
			{
				Destroy(shockwaveInstance);
				shockwaveInstance = null;
			}
		}

		// make swarmers collapse
		if (collapseSwarmers && swarmers != null)
		{
			foreach (GameObject swarmer in swarmers)
			{
				if (swarmer != null)
				{
					// Each swarmer moves 5*deltaTime of the way to the boss centre per frame.
					swarmer.transform.localPosition = Vector3.Lerp(swarmer.transform.localPosition, Vector3.zero, Time.deltaTime * 5);
					
					// The first swarmer within 0.1 of the centre ends the collapse for all of
					// them. If fewer than minSwarmers remain, maxSwarmers drops to minSwarmers and
					// a new list of that many is spawned.
					if ((swarmer.transform.localPosition - Vector3.zero).magnitude <= 0.1f)
					{
						collapseSwarmers = false;
						
						// if the number of swarmers is below the minimum number of swarmers, generate new ones.
						if(swarmers.Count < minSwarmers)
						{
							maxSwarmers = minSwarmers;
							generateSwarmers();
						}
					}
				}
			}
			
		}
		else if (expandSwarmers && swarmers != null)
		{
			foreach (GameObject swarmer in swarmers)
			{
				if (swarmer != null)
				{
					// Each swarmer eases toward its own swarmingLocalPosition. The expansion ends
					// when any one of them gets within 0.1.
					swarmer.transform.localPosition = Vector3.Lerp(swarmer.transform.localPosition, swarmer.GetComponent<Swarmer>().swarmingLocalPosition, Time.deltaTime * 5);
					
					if ((swarmer.transform.localPosition - swarmer.GetComponent<Swarmer>().swarmingLocalPosition).magnitude <= 0.1f)
					{
						expandSwarmers = false;
					}
				}
			}
		}

		// apply glitch
		if ((stage == Stage.Orbiting || stage == Stage.Vulnerable || stage == Stage.Shockwave))
		{
			// Jitter grows as health falls. With maxHealth 5 and health 2, each axis of BossParts
			// is offset by up to 0.3 from battlePosition every frame; at full health there is
			// none.
			float life = (maxHealth - health) * 0.1f;

			float rx = Random.Range(-life, life);
			float ry = Random.Range(-life, life);
			float rz = Random.Range(-life, life);
			bossObject.transform.position = battlePosition + new Vector3(rx, ry, rz);
		}
	}

	// fills up the swarmers array and then does the swarming
	void generateSwarmers()
	{
		// Spawns maxSwarmers swarmers at the boss centre, each with its own target on a sphere of
		// swarmerRadius. Update's expansion then carries them out to those targets.
		orbiterColor = FindObjectOfType<General>().orange;
		swarmers = new ArrayList();
		
		ArrayList addedPoints = new ArrayList();
		
		for (int i = 0; i < maxSwarmers; i++)
		{
			// generating swarmer
			GameObject newSwarmer = (GameObject)Instantiate(swarmer, new Vector3(0, 0, 0), swarmer.transform.rotation);
			Swarmer sw = newSwarmer.GetComponent<Swarmer>();

			// calculating swarmingpos
			Vector3 swarmingPos;
			AngleYPos newPos = null;
			// Draws grid points until it finds a new one. y takes one of 8 levels from -r to 0.75r
			// in steps of r/4, and the angle one of 18 steps of 20 degrees, giving 144 points.
			// Once 100 points are stored, repeats are accepted, which keeps the loop finite.
			while (newPos == null || (addedPoints.Contains(newPos) && addedPoints.Count < 100))
			{
				newPos = new AngleYPos();
				newPos.y = (Random.Range(0, 8) / 4.0f) * swarmerRadius - swarmerRadius;
				newPos.angle = (Random.Range(0, 18) / 9.0f) * Mathf.PI;
			} 
			addedPoints.Add(newPos);
			// Radius of the horizontal circle at height y. For r 4 and y -2 this is sqrt(16-4) ≈
			// 3.46, and at y = -r it is 0, so every angle lands on the bottom pole.
			float swarmerXZRadius = Mathf.Sqrt(swarmerRadius * swarmerRadius - newPos.y * newPos.y);
			swarmingPos = new Vector3(Mathf.Sin(newPos.angle) * swarmerXZRadius, newPos.y, Mathf.Cos(newPos.angle) * swarmerXZRadius);

			// doing actual settings
			newSwarmer.transform.parent = transform;
			newSwarmer.transform.localPosition = new Vector3(0, 0, 0);
			// Links the swarmer's TargetCollision to this boss.
			newSwarmer.GetComponent<TargetCollision>().boss = this;
			sw.swarmingLocalPosition = swarmingPos;
			
			swarmers.Add(newSwarmer);
		}
	}

	// checks whether there are some fitting swarmers and sends them to the orbiters for reuse
	void refillOrbiters()
	{
		// Moves swarmers from the front of the list into the holder, recoloured in orbiterColor,
		// until currentOrbiters reaches maxOrbiters or the list is empty.
		if (swarmers != null)
		{
			while (orbiterHolder.currentOrbiters < orbiterHolder.maxOrbiters && swarmers.Count > 0)
			{
				GameObject swarmer = (GameObject)swarmers[0];
				swarmer.renderer.material.color = orbiterColor;
				swarmers.Remove(swarmer);
				orbiterHolder.addOrbiter(swarmer.GetComponent<Swarmer>());
			}
		}
	}

	// knocks get the missile shooter off and prepares things for the shockwaveWeaponKnockOff
	void shockwaveWeaponKnockOff()
	{
		// The knock-off wave starts at the template's scale and grows at the slow rate. Two beats
		// later weaponsDisappear clears the weapons and enters Orbiting.
		bigShockwave = false;
		shockwaveSound.Play();
		shockwaveInstance = (GameObject)Instantiate(shockwaveTemplate);
		shockwaveInstance.transform.parent = transform;
		shockwaveInstance.transform.localPosition = Vector3.zero;
		shockwaveInstance.transform.localRotation = shockwaveTemplate.transform.rotation;
		shockwaveInstance.transform.localScale = shockwaveTemplate.transform.localScale;

		Invoke("weaponsDisappear", GameSettings.convertBeatToMS(2) / 1000.0f);
	}

	// does the shockwave effect but also collapses swarmers and orbiters and pulls them back in 
	void shockwave()
	{
		// The big wave starts at unit scale and grows at the double rate while swarmers and
		// orbiters are pulled in. Energy is lost three beats later in doShockwaveDamage.
		bigShockwave = true;
		collapseSwarmers = true;
		orbiterHolder.collapse();
		shockwaveSound.Play();

		shockwaveInstance = (GameObject)Instantiate(shockwaveTemplate);
		shockwaveInstance.transform.parent = transform;
		shockwaveInstance.transform.localPosition = Vector3.zero;
		shockwaveInstance.transform.localRotation = shockwaveTemplate.transform.rotation;
		shockwaveInstance.transform.localScale = new Vector3(1, 1, 1);

		Invoke("doShockwaveDamage", GameSettings.convertBeatToMS(3) / 1000.0f);
	}	
	
	/// <summary>
	/// Adds 2 to every camera glow over the cached base.
	/// </summary>
	void makeGlowIntense()
	{
		foreach (GlowEffect g in glows)
		{
			g.glowIntensity = camGlowIntensity + 2.0f;
		}
	}
	
	void makeGlowNormal()
	{
		foreach (GlowEffect g in glows)
		{
			g.glowIntensity = camGlowIntensity;
		}
	}

	/// <summary>
	/// Turns every swarmer black, and the boss too unless it is vulnerable. Colours return 0.1 s
	/// later; these are the flashes before each shockwave.
	/// </summary>
	void flickerSwarmers()
	{
		if (swarmers != null)
		{
			foreach (GameObject swarmer in swarmers)
			{
				swarmer.renderer.material.color = Color.black;
			}
			if (stage != Stage.Vulnerable)
			{
				bossChangeColor(Color.black);
			}
		}
		Invoke("swarmersGoNormal", 0.1f);
	}

	/// <summary>
	/// Clearing the flag lets Update start the next, shorter flicker window.
	/// </summary>
	void swarmersGoNormal()
	{
		flickering = false;
		if (swarmers != null)
		{
			foreach (GameObject swarmer in swarmers)
			{
				swarmer.renderer.material.color = defaultColor;
			}
			if (stage != Stage.Vulnerable)
			{
				bossChangeColor(defaultColor);
			}
		}
	}

	void doShockwaveDamage()
	{
		// Removes one energy-bar element's worth of energy, as set in SuspenseBeforeIntro, and
		// flashes the glow for 0.1 s.
		GameSettings.addEnergy(-enegeryReductionWithShockwave);
		makeGlowIntense();
		Invoke("makeGlowNormal", 0.1f);
	}

	void goBackToOrbiting()
	{
		setStage(Stage.Orbiting);
	}

	void startRushinIn()
	{
		setStage(Stage.Intro);
	}

	void weaponsDisappear()
	{
		musicLoop.allWeaponsDisapper();
		setStage(Stage.Orbiting);
	}

	/// <summary>
	/// Places the homing missile shooter on each beat of the measure where
	/// i % beatsBetweenMissileShots == 1 and leaves the other steps empty. With 4 that is steps 1,
	/// 5, 9 and 13.
	/// </summary>
	void newWeaponAppear()
	{
		if (!musicLoop.HomingMissileShooter.visible)
		{
			musicLoop.HomingMissileShooter.appear();
		}

		ArrayList shooters = new ArrayList();
		for (int i = 0; i < musicLoop.measureDurationInBeats; i++)
		{
			if (i % beatsBetweenMissileShots == 1)
			{
				shooters.Add(musicLoop.HomingMissileShooter);
			}
			else
			{
				shooters.Add(null);
			}
		}
		musicLoop.currentSequence.shooters = shooters;
	}

	/// <summary>
	/// True from a flicker until swarmersGoNormal runs, so Update starts at most one flicker at a
	/// time.
	/// </summary>
	private bool flickering = false;
	private bool toggleFlicker = true;

	/// <summary>
	/// Assigns the stage, then runs its setup. Follow-on transitions are scheduled by name with
	/// Invoke, so those strings must match the method names.
	/// </summary>
	public void setStage(Stage newStage)
	{
		stage = newStage;
		// boss is not at the scene!
		if (stage == Stage.Gone)
		{
			// Deactivating the object also stops Update.
			gameObject.SetActive(false);
			this.transform.Translate(new Vector3(-20.0f, 0.0f, 0.0f), Space.World);
		}
		// music starts playing, and boss will rush in.
		else if (stage == Stage.SuspenseBeforeIntro)
		{
			// Switches GameSettings into boss mode: no energy drain per beat and no energy earned
			// from points. With b = beatsBetweenMissileShots, the combo timeout is 3b+3 beats and
			// the shockwave interval 5b+3 beats, converted to seconds; with b 4 these are 15 and
			// 23 beats.
			health = maxHealth;

			GameSettings.energyReductionPerBeat = 0;
			GameSettings.pointsNeededForNewEnergyElement = -1;
			GameSettings.comboTimeoutInS = GameSettings.convertBeatToMS(3 * beatsBetweenMissileShots + 3) / 1000;
			nextShockwaveDeltaTime = GameSettings.convertBeatToMS(5 * beatsBetweenMissileShots + 3) / 1000;
			enegeryReductionWithShockwave = GameSettings.maxEnergy / GameSettings.energyBar.elements;

			// activate the light!
			Light l = orbiterHolder.GetComponentInChildren<Light>();
			if (l != null)
			{
				l.enabled = true;
			}
			if (particles != null)
			{
				particles.Play();
			}

			gameObject.SetActive(true);
			GetComponent<Rotation>().speed = 0.0f;

			// The rush-in starts after 12 beats of looping suspense music.
			Invoke("startRushinIn", GameSettings.convertBeatToMS(12) / 1000.0f);

			musicSuspense.loop = true;
			musicSuspense.Play();
		}
		else if (stage == Stage.Intro)
		{
			// deactivate the light!
			Light l = orbiterHolder.GetComponentInChildren<Light>();
			if (l != null)
			{
				l.enabled = false;
			}
			if (particles != null)
			{
				particles.Stop();
			}

			// Orbiter spin is scaled by difficultyFactor. Swarmers and the knock-off wave come one
			// beat in, and the missile shooter ten beats after that.
			orbiterHolder.GetComponent<Rotation>().speed *= GameSettings.difficultyFactor;
			Invoke("generateSwarmers", GameSettings.convertBeatToMS(1) / 1000.0f);
			Invoke("shockwaveWeaponKnockOff", GameSettings.convertBeatToMS(1) / 1000.0f);
			Invoke("newWeaponAppear", GameSettings.convertBeatToMS(11) / 1000.0f);

			musicSuspense.loop = false;

			// Makes sure slot 0 exists for the boss track. If the slot is empty, loop 0 goes in
			// and the suspense music stops; otherwise suspense only stops looping.
			if (musicLoop.currentSequence.musicTracks == null || musicLoop.currentSequence.musicTracks.GetLength(0) < 1)
			{
				musicLoop.currentSequence.musicTracks = new AudioSource[1];
			}

			if (musicLoop.currentSequence.musicTracks[0] == null)
			{
				musicLoop.currentSequence.musicTracks[0] = musicLoops[0];
				musicSuspense.Stop();
			}
		}
		else if (stage == Stage.Orbiting)
		{
			// Each entry restarts the shockwave countdown and the flicker window, and restores the
			// boss colour and its rotation speed, which hits raise. It also ends any combo, sends
			// the swarmers out and tops up the orbiters.
			flickerEveryBeat = 8;
			toggleFlicker = true;
			bossChangeColor(defaultColor);
			expandSwarmers = true;
			GetComponent<Rotation>().speed = rotationSpeed;
			nextShockwaveAtTime = Time.time + nextShockwaveDeltaTime;
			GameSettings.setComboOver();
			refillOrbiters();
		}
		else if (stage == Stage.Vulnerable)
		{
			// Stays vulnerable for five beats unless a fatal hit moves the boss to Dying first.
			collapseSwarmers = true;
			bossChangeColor(orbiterColor);
			Invoke("goBackToOrbiting", GameSettings.convertBeatToMS(5) / 1000.0f);
		}
		else if (stage == Stage.Shockwave)
		{
			CancelInvoke("flickerSwarmers");
			// Returns to Orbiting six beats later, after the damage at beat three.
			shockwave();
			Invoke("goBackToOrbiting", GameSettings.convertBeatToMS(6) / 1000.0f);
		}
		else if (stage == Stage.Dying)
		{
			// Cancelling the pending return keeps the boss in Dying. All shooter steps are
			// emptied, and the cleanup runs 3 s later in bossActuallyDead.
			CancelInvoke("goBackToOrbiting");
			CancelInvoke("flickerSwarmers");
			GetComponent<Rotation>().speed = 0.0f;
			destructionSound.Play();

			musicLoop.HomingMissileShooter.disableLine();

			foreach (GameObject swarmer in swarmers)
			{
				Destroy(swarmer);
			}
			ArrayList shooters = new ArrayList();
			for (int i = 0; i < musicLoop.measureDurationInBeats; i++)
			{
				shooters.Add(null);
			}
			musicLoop.currentSequence.shooters = shooters;
			Invoke("bossActuallyDead", 3.0f);
		}
	}

	/// <summary>
	/// Returns the scene and GameSettings to their state before the boss: empty sequence, original
	/// speeds, swarmer count and colour, swarmers destroyed and parts at their stored poses. It then
	/// sets the stage to Gone.
	/// </summary>
	public void resetGameSettings()
	{
		ArrayList shooters = new ArrayList();
		for (int i = 0; i < musicLoop.measureDurationInBeats; i++)
		{
			shooters.Add(null);
		}
		musicLoop.currentSequence.shooters = shooters;
		musicLoop.currentSequence.musicTracks = new AudioSource[0];

		GetComponent<Rotation>().speed = originalRotationSpeed;
		rotationSpeed = originalRotationSpeed;
		maxSwarmers = originalMaxSwarmers;
		bossChangeColor(defaultColor);
		orbiterHolder.GetComponent<Rotation>().speed = originalOrbiterRotationSpeed;
		orbiterHolder.collapse();
		
		foreach (GameObject swarmer in swarmers)
		{
			Destroy(swarmer);
		}
		swarmers = new ArrayList();

		// Uses the same traversal order as Awake, so k matches each part's stored pose.
		int k = 0;
		foreach (Transform go in bossObject.GetComponentsInChildren<Transform>())
		{
			if (go != bossObject.transform)
			{
				go.localPosition = bossPartsNormalPositions[k];
				go.localRotation = bossPartsNormalRotations[k];
				k++;
			}
		}

		// Restores the values that SuspenseBeforeIntro overrode.
		GameSettings.energyReductionPerBeat = GameSettings.initialEnergyReductionPerBeat;
		GameSettings.pointsNeededForNewEnergyElement = GameSettings.maxEnergy / GameSettings.energyBar.elements;
		GameSettings.comboTimeoutInS = GameSettings.initialComboTimeoutInS;
		setStage(Stage.Gone);
	}

	void bossActuallyDead()
	{
		// Everything is reset before the music loop is told of the kill.
		resetGameSettings();
		musicLoop.bossKilled();
	}
	
	public void orbiterHit(TargetCollision orbiter)
	{
		orbiterHolder.orbiterDestroyed(orbiter.gameObject.GetComponent<Swarmer>());
		// The orbiter is removed in every stage. A combo of at least 3 makes the boss vulnerable
		// only while it is Orbiting.
		if (stage == Stage.Orbiting && GameSettings.comboCounter >= 3)
		{
			setStage(Stage.Vulnerable);
		}
	}

	void bossChangeColor(Color col)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			r.material.color = col;
		}
	}

	void OnTriggerEnter(Collider collision)
	{
		// Each projectile or explosion hitting a vulnerable boss costs one health and scores
		// pointScorePerHit.
		if((stage == Stage.Vulnerable) && (collision.gameObject.tag == "Projectile" || collision.gameObject.tag == "Explosion"))
		{
			health -= 1;
			damageSound.Play();
			// apply damage
			GameSettings.correctColorHit(pointScorePerHit, null);
			if(health >= 1)
			{
				Debug.Log("music " + musicLoops[5 - health].clip.name);
				// With health h the track is musicLoops[5 - h]. A first hit from 5 leaves 4 and
				// plays loop 1, health 1 plays loop 4, and at 0 the slot is emptied.
				musicLoop.currentSequence.musicTracks[0] = musicLoops[5 - health];
			}
			else
			{
				musicLoop.currentSequence.musicTracks[0] = null;
			}

			if (health <= 0)
			{
				setStage(Stage.Dying);
			}
			else
			{
				// A hit the boss survives raises the boss's rotation by 10%, used on the next
				// Orbiting entry, and the orbiters' by 40% at once. The stage stays Vulnerable.
				bossChangeColor(defaultColor);
				rotationSpeed *= 1.1f; // faster rotation-speed
				orbiterHolder.GetComponent<Rotation>().speed *= 1.4f; // faster orbiter rotation

				// The combo timeout and shockwave interval shrink by b beats per band: 4b+3 at
				// health 3 or 4, then 3b+3 at 1 or 2. With b 4 the interval goes 23, 19 and 15
				// beats.
				if (health <= 2)
				{
					GameSettings.comboTimeoutInS = GameSettings.convertBeatToMS(beatsBetweenMissileShots + 3) / 1000;
					nextShockwaveDeltaTime = GameSettings.convertBeatToMS(3 * beatsBetweenMissileShots + 3) / 1000;
				}
				else if(health <= 4)
				{
					GameSettings.comboTimeoutInS = GameSettings.convertBeatToMS(2 * beatsBetweenMissileShots + 3) / 1000;
					nextShockwaveDeltaTime = GameSettings.convertBeatToMS(4 * beatsBetweenMissileShots + 3) / 1000;
				}
			}
		}
	}

	// just a class to save locations used to generate points around a sphere
	class AngleYPos
	{
		/// <summary>
		/// A grid point compared by value, so that ArrayList.Contains in generateSwarmers finds
		/// repeats.
		/// </summary>
		public float y;
		public float angle;

		public override bool Equals(System.Object obj)
		{
			// If parameter is null return false.
			if (obj == null)
			{
				return false;
			}
			
			// If parameter cannot be cast to AngleYPos return false.
			AngleYPos p = obj as AngleYPos;
			if (p == null)
			{
				return false;
			}
			
			// Return true if the fields match:
			return (angle == p.angle) && (y == p.y);
		}
		
		public bool Equals(AngleYPos p)
		{
			// If parameter is null return false:
			if (p == null)
			{
				return false;
			}
			
			// Return true if the fields match:
			return (angle == p.angle) && (y == p.y);
		}
		
		/// <summary>
		/// Equal points give equal products, so this hash agrees with Equals.
		/// </summary>
		public override int GetHashCode()
		{
			return (int)(angle * angle * y * y);
		}

	}
}
