// Does the engine's part of loading the game's scene: creates in code the objects that the scripts find by name
// or tag or reference from their public fields, with the inspector values that make the game play as designed.
// The player stands at the origin and looks along -x; +y is up and +z is to the right. Art is blank placeholders.
using UnityEngine;

/// <summary>
/// Holds the components that Build wires up so a caller can reach them afterwards; Program reads
/// general.menuDistance from it for its crosshair raycast.
/// </summary>
public class Scene
{
	public General general;
	public MusicLoop musicLoop;
	public AxisControl axisControl;
	public GenerateTargets targetGenerator;
	public Boss boss;

	/// <summary>
	/// These are the colours that Paint and Material use; all are opaque, because the
	/// three-argument Color sets alpha to 1.
	/// </summary>
	public static readonly Color White = new Color(1, 1, 1), Red = new Color(1, 0.1f, 0.1f), Green = new Color(0.1f, 1, 0.2f);
	public static readonly Color Orange = new Color(1, 0.5f, 0), TronBlue = new Color(0, 0.8f, 1), BossColor = new Color(0.6f, 0.2f, 1);

	/// Builds the scene; useRift or useDive is the AxisControl flag that the inspector would set.
	public static Scene Build(bool useRift, bool useDive)
	{
		Scene s = new Scene();
		GameObject templates = Make("Templates", null, Vector3.zero);
		// Everything parented under Templates is inactive in the hierarchy, so Host.Frame never
		// runs Awake, Start or Update on its scripts. These objects are only held as references in
		// the fields set below.
		templates.SetActive(false);
		GameObject logic = Make("GameLogic", null, Vector3.zero);
		// General and MusicLoop share one object, GameLogic, which also parents the Sounds holder
		// made further down.
		s.general = logic.AddComponent<General>();
		s.musicLoop = logic.AddComponent<MusicLoop>();

		// the turret rig with the main camera, the turret parts, the six shooters and the HUD
		GameObject rig = Make("Turret", null, Vector3.zero);
		s.axisControl = rig.AddComponent<AxisControl>();
		// These flags are set inside Build, before Program's first Host.Frame, so they are in
		// place when AxisControl's Awake and Start run.
		s.axisControl.useRift = useRift;
		s.axisControl.useDive = useDive;
		GameObject mainCamera = Make("Main Camera", rig.transform, Vector3.zero, "MainCamera");
		// A turn of 270 degrees about y maps forward (0, 0, 1) to (sin 270°, 0, cos 270°) = (-1,
		// 0, 0), so the camera looks along -x, towards the menu, the title and the boss.
		mainCamera.transform.localRotation = Quaternion.Euler(0, 270, 0);
		mainCamera.AddComponent<Camera>();
		mainCamera.AddComponent<GlowEffect>();
		s.axisControl.regularMainCamera = mainCamera;
		// The turret parts sit 0.8 to 1.2 units below eye level, so they stay out of the
		// straight-ahead view.
		Paint(Make("TurretBase", rig.transform, new Vector3(0.5f, -1.2f, 0), "Turret"), TronBlue);
		Paint(Make("TurretBarrel", rig.transform, new Vector3(0, -0.8f, 0), "Turret"), TronBlue);
		Paint(Make("GUIFrame", rig.transform, new Vector3(-2, -1.2f, 0), "Turret"), TronBlue);
		Text(Make("UIScore", rig.transform, new Vector3(-3, -1.2f, 0), "UIScore"), "");
		// The energy bar and the refill bar hang 3 units ahead and 1.5 to 1.6 units down, centred
		// left to right.
		EnergyBarGenerator bar = Make("EnergyBar", rig.transform, new Vector3(-3, -1.5f, 0), "EnergyBar").AddComponent<EnergyBarGenerator>();
		// The element lives under Templates, so it stays inactive; the bar holds it together with
		// a count of 10 and a gap of 0.05.
		bar.enegeryElement = Paint(Make("EnergyElement", templates.transform, Vector3.zero), Green).gameObject;
		bar.enegeryElement.transform.localScale = new Vector3(0.1f, 0.05f, 0.02f);
		bar.gapBetweenElements = 0.05f;
		bar.elements = 10;
		// The refill bar is flattened to 0.02 by 0.02 and stretched to 2 along z, the left-right
		// axis.
		Paint(Make("EnergyRefillBar", rig.transform, new Vector3(-3, -1.6f, 0), "EnergyRefillBar"), Red).transform.localScale = new Vector3(0.02f, 0.02f, 2);

		GameObject sounds = Make("Sounds", logic.transform, Vector3.zero);
		// One explosion template serves both bomb shooters. Because its tag is Explosion, it gets
		// a sphere collider rather than a capsule.
		GameObject explosion = Projectile(templates, "ExplosionSphere", White, "Explosion");
		// White shooters sit on the left at negative z and red ones on the right at positive z,
		// with bombs lower and closer in than projectiles. The last argument is the collision
		// priority: 10 for projectiles and the missile, 20 for bombs, 30 for the laser.
		s.musicLoop.whiteProjectileShooter = Shooter(rig, sounds, mainCamera, new Vector3(0, -0.5f, -0.8f), Projectile(templates, "WhiteProjectile", White, "Projectile"), 10);
		s.musicLoop.redProjectileShooter = Shooter(rig, sounds, mainCamera, new Vector3(0, -0.5f, 0.8f), Projectile(templates, "RedProjectile", Red, "Projectile"), 10);
		s.musicLoop.whiteBombShooter = Shooter(rig, sounds, mainCamera, new Vector3(0, -0.9f, -0.5f), Projectile(templates, "WhiteBomb", White, "Projectile"), 20);
		s.musicLoop.redBombShooter = Shooter(rig, sounds, mainCamera, new Vector3(0, -0.9f, 0.5f), Projectile(templates, "RedBomb", Red, "Projectile"), 20);
		s.musicLoop.whiteBombShooter.explosionSphere = s.musicLoop.redBombShooter.explosionSphere = explosion;
		GameObject beam = Projectile(templates, "LaserBeam", Green, "Projectile");
		// The beam template is stretched to 20 units along its local y and thinned to 0.2.
		beam.transform.localScale = new Vector3(0.2f, 20, 0.2f);
		s.musicLoop.laserShooter = Shooter(rig, sounds, mainCamera, new Vector3(0, -0.7f, 0), beam, 30);
		s.musicLoop.laserShooter.isLaser = true;
		s.musicLoop.HomingMissileShooter = Shooter(rig, sounds, mainCamera, new Vector3(0, -1.1f, 0), Projectile(templates, "HomingMissile", Orange, "Projectile"), 10);
		s.musicLoop.HomingMissileShooter.isHomingMissile = true;
		s.musicLoop.HomingMissileShooter.timeToReachTargetInBeats = 1;
		s.musicLoop.HomingMissileShooter.gameObject.AddComponent<LineRenderer>();
		// Only the two bomb shooters get an explosion radius and speed, both 8.
		foreach (Shooting shooter in new Shooting[] { s.musicLoop.whiteBombShooter, s.musicLoop.redBombShooter }) {
			shooter.explosionRadius = 8;
			shooter.explosionSpeed = 8;
		}

		// the VR rigs: their cameras look along -x like the main camera
		GameObject camR = Make("CameraRight", Make("OVRCameraController", null, Vector3.zero).transform, Vector3.zero, "MainCamera");
		GameObject camDive = Make("Camera_right", Make("Dive_Camera", null, Vector3.zero).transform, Vector3.zero, "MainCamera");
		foreach (GameObject cam in new GameObject[] { camR, camDive }) {
			cam.transform.localRotation = Quaternion.Euler(0, 270, 0);
			cam.AddComponent<Camera>();
		}
		// The crosshair sits 5 units straight ahead on the turret rig and is given both the Rift
		// camera and the AxisControl.
		RiftCrosshair crosshair = Make("RiftCrosshair", rig.transform, new Vector3(-5, 0, 0)).AddComponent<RiftCrosshair>();
		crosshair.riftCamera = camR;
		crosshair.controller = s.axisControl;

		// General and MusicLoop
		s.general.musicLoop = s.musicLoop;
		s.general.tronBlue = TronBlue;
		// Each call makes a fresh material, so changing one touches neither the others nor any
		// painted renderer.
		s.general.whiteMaterial = Material(White);
		s.general.redMaterial = Material(Red);
		s.general.greenMaterial = Material(Green);
		s.general.orangeMaterial = Material(Orange);
		s.general.scoreTemplate = Text(Make("ScoreLine", templates.transform, Vector3.zero), "").gameObject;
		s.general.scoreTemplate.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		// Every sound is a child of Sounds with a blank clip that carries the sound's name.
		s.musicLoop.musicA = Audio(sounds, "MusicA");
		s.musicLoop.musicB = Audio(sounds, "MusicB");
		s.musicLoop.musicC = Audio(sounds, "MusicC");
		s.musicLoop.musicBomb = Audio(sounds, "MusicBomb");
		s.musicLoop.musicLaser = Audio(sounds, "MusicLaser");
		s.musicLoop.musicMelody = Audio(sounds, "MusicMelody");
		s.musicLoop.assembleSound = Audio(sounds, "Assemble");
		s.musicLoop.disassembleSound = Audio(sounds, "Disassemble");

		// The title floats 12 units ahead and 3 up, turned the same way as the camera.
		Text(Make("Title", null, new Vector3(-12, 3, 0), "Title"), "TURRET").transform.localRotation = Quaternion.Euler(0, 270, 0);

		// the menu: ahead within menuDistance, none of its items on the first line of sight
		GameObject menu = Make("Menu", null, new Vector3(-6, 0, 0));
		s.general.menuContainer = menu;
		// The items sit 1.2 off the sight line and have a sphere radius of 0.6. Resume spans y
		// from 0.6 to 1.8, so a straight-ahead ray at y = 0, z = 0 passes it with 0.6 to spare.
		// Exit and Facebook lie sqrt(1.2² + 2.2²) ≈ 2.5 away from that line.
		MenuItem(menu, "MenuResume", "Resume", new Vector3(0, 1.2f, 0));
		MenuItem(menu, "MenuNewGame", "New Game", new Vector3(0, -1.2f, 0));
		MenuItem(menu, "MenuExit", "Exit", new Vector3(0, -1.2f, 2.2f));
		MenuItem(menu, "MenuFacebook", "Facebook", new Vector3(0, -1.2f, -2.2f));
		// ScoreHolder is an empty anchor. ResultScore starts blank, so Program's report leaves it
		// out until something writes text into it.
		Make("ScoreHolder", menu.transform, new Vector3(0, 0.5f, 3.5f));
		Text(Make("ResultScore", menu.transform, new Vector3(0, 2.5f, 0)), "");

		// targets, their templates and the power-ups
		s.targetGenerator = Make("Targets", null, Vector3.zero).AddComponent<GenerateTargets>();
		s.targetGenerator.musicLoop = s.musicLoop;
		// There are at most 8 targets, and GenerateTargets and MusicLoop hold references to each
		// other.
		s.targetGenerator.maxTargets = 8;
		s.musicLoop.targetGen = s.targetGenerator;
		GameObject pointText = Text(Make("PointText", templates.transform, Vector3.zero), "").gameObject;
		GameObject particles = Make("Particles", templates.transform, Vector3.zero);
		particles.AddComponent<ParticleSystem>();
		// Every hittable below shares these three sounds, the one particle template and the one
		// point text.
		AudioSource hitSound = Audio(sounds, "CorrectHit"), wrongSound = Audio(sounds, "WrongHit"), powerUpSound = Audio(sounds, "PowerUpSpawn");
		// Targets and power-ups have a sphere of radius 1; only the plain target gets a child
		// light.
		GameObject target = Hittable(templates, "Target", White, "Target", 1, hitSound, wrongSound, particles, pointText);
		Make("TargetLight", target.transform, Vector3.zero).AddComponent<Light>();
		s.targetGenerator.target = target;
		// The fourth argument is the sequence each power-up advances to: 1 for red, 2 for white
		// bombs, 4 for red bombs and 6 for the laser. Power-ups carry the Target tag too, so
		// lookups by that tag see them among the targets.
		s.musicLoop.redPowerUp = PowerUp(templates, "RedPowerUp", Red, 1, s, hitSound, wrongSound, particles, pointText, powerUpSound);
		s.musicLoop.whiteBombPowerUp = PowerUp(templates, "WhiteBombPowerUp", White, 2, s, hitSound, wrongSound, particles, pointText, powerUpSound);
		s.musicLoop.redBombPowerUp = PowerUp(templates, "RedBombPowerUp", Red, 4, s, hitSound, wrongSound, particles, pointText, powerUpSound);
		s.musicLoop.laserPowerUp = PowerUp(templates, "LaserPowerUp", Green, 6, s, hitSound, wrongSound, particles, pointText, powerUpSound);

		// the boss, its parts and sounds, and the orbiter holder at its battle position
		GameObject bossObject = Make("Boss", null, new Vector3(-28, 0, 0), "Boss");
		s.boss = bossObject.AddComponent<Boss>();
		bossObject.AddComponent<Rotation>().speed = 20;
		bossObject.AddComponent<SphereCollider>().radius = 3;
		GameObject parts = Make("BossParts", bossObject.transform, Vector3.zero);
		// Six sides, one 1.5 units out along each positive and negative axis, become Side1 to
		// Side6 in this order.
		Vector3[] sides = { new Vector3(1.5f, 0, 0), new Vector3(-1.5f, 0, 0), new Vector3(0, 1.5f, 0), new Vector3(0, -1.5f, 0), new Vector3(0, 0, 1.5f), new Vector3(0, 0, -1.5f) };
		for (int i = 0; i < sides.Length; i++) {
			Paint(Make("Side" + (i + 1), parts.transform, sides[i]), BossColor);
		}
		Make("ImplosionParticles", bossObject.transform, Vector3.zero).AddComponent<ParticleSystem>();
		GameObject bossSounds = Make("BossSounds", bossObject.transform, Vector3.zero);
		s.boss.musicSuspense = Audio(bossSounds, "BossSuspense");
		s.boss.musicIntro = Audio(bossSounds, "BossIntro");
		s.boss.musicLoop0 = Audio(bossSounds, "BossLoop0");
		s.boss.musicLoop1 = Audio(bossSounds, "BossLoop1");
		s.boss.musicLoop2 = Audio(bossSounds, "BossLoop2");
		s.boss.musicLoop3 = Audio(bossSounds, "BossLoop3");
		s.boss.musicLoop4 = Audio(bossSounds, "BossLoop4");
		s.boss.shockwaveSound = Audio(bossSounds, "Shockwave");
		s.boss.damageSound = Audio(bossSounds, "BossDamage");
		s.boss.destructionSound = Audio(bossSounds, "BossDestruction");
		s.boss.musicLoop = s.musicLoop;
		// Up to 12 swarmers. Their template has half a target's radius (0.5) and is tagged
		// BossSwarmer.
		s.boss.maxSwarmers = 12;
		s.boss.swarmer = Hittable(templates, "Swarmer", BossColor, "BossSwarmer", 0.5f, hitSound, wrongSound, particles, pointText);
		s.boss.swarmer.AddComponent<Swarmer>();
		s.boss.shockwaveTemplate = Paint(Make("Shockwave", templates.transform, Vector3.zero), BossColor).gameObject;
		s.boss.shockwaveTemplate.transform.localScale = new Vector3(2, 0.1f, 2);
		// The holder starts at the boss's position but is a root object, not the boss's child, so
		// the boss's own Rotation does not carry it along.
		GameObject holder = Make("OrbiterHolder", null, bossObject.transform.position);
		s.boss.orbiterHolder = holder.AddComponent<OrbiterHolder>();
		Rotation orbit = holder.AddComponent<Rotation>();
		orbit.speed = 45;
		orbit.rotateXAxis = true;
		orbit.rotateYAxis = false;
		Make("WarningLight", holder.transform, Vector3.zero).AddComponent<Light>().enabled = false;

		// the arena: a pulsing interior light and a mesh seen from inside
		Make("InteriorLight", null, new Vector3(0, 5, 0)).AddComponent<Light>().gameObject.AddComponent<PulseInteriorLight>();
		GameObject arena = Make("Arena", null, Vector3.zero);
		// This is a minimal mesh: one submesh holding one triangle with indices 0, 1 and 2, plus
		// three up normals. It goes on the arena's MeshFilter before ReverseNormals is added.
		Mesh mesh = new Mesh();
		mesh.normals = new Vector3[] { Vector3.up, Vector3.up, Vector3.up };
		mesh.subMeshCount = 1;
		mesh.SetTriangles(new int[] { 0, 1, 2 }, 0);
		arena.AddComponent<MeshFilter>().mesh = mesh;
		arena.AddComponent<ReverseNormals>();
		return s;
	}

	/// <summary>
	/// Makes a named, tagged object; the tag defaults to Untagged. The position is set after
	/// parenting, so it counts in the parent's space; with a null parent it is the world position.
	/// </summary>
	static GameObject Make(string name, Transform parent, Vector3 localPosition, string tag = "Untagged")
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}

	static Material Material(Color color)
	{
		Material m = new Material();
		m.color = color;
		return m;
	}

	/// <summary>
	/// Gives the object its own renderer and its own material, so recolouring one painted object's
	/// material leaves the others unchanged.
	/// </summary>
	static Renderer Paint(GameObject go, Color color)
	{
		Renderer r = go.AddComponent<Renderer>();
		r.material = Material(color);
		return r;
	}

	static TextMesh Text(GameObject go, string text)
	{
		TextMesh t = go.AddComponent<TextMesh>();
		t.text = text;
		return t;
	}

	/// <summary>
	/// Each sound gets its own child object under parent, and the object and its blank clip share
	/// the same name.
	/// </summary>
	static AudioSource Audio(GameObject parent, string name)
	{
		AudioSource a = Make(name, parent.transform, Vector3.zero).AddComponent<AudioSource>();
		a.clip = new AudioClip();
		a.clip.name = name;
		return a;
	}

	/// <summary>
	/// Menu items are tagged Menu and get a sphere collider of radius 0.6. That is what Program's
	/// raycast needs in order to report an item by name.
	/// </summary>
	static void MenuItem(GameObject menu, string name, string text, Vector3 localPosition)
	{
		GameObject item = Make(name, menu.transform, localPosition, "Menu");
		Paint(item, White);
		Text(item, text);
		item.AddComponent<SphereCollider>().radius = 0.6f;
	}

	/// <summary>
	/// An Explosion template gets a default sphere collider; every other projectile gets a capsule
	/// of radius 0.25 and height 1.5.
	/// </summary>
	static GameObject Projectile(GameObject templates, string name, Color color, string tag)
	{
		GameObject p = Make(name, templates.transform, Vector3.zero, tag);
		Paint(p, color);
		if (tag == "Explosion") {
			p.AddComponent<SphereCollider>();
		} else {
			CapsuleCollider c = p.AddComponent<CapsuleCollider>();
			c.radius = 0.25f;
			c.height = 1.5f;
		}
		return p;
	}

	/// <summary>
	/// The shooter is named after its projectile: WhiteBomb gives WhiteBombShooter and the sound
	/// WhiteBombShot. A small ShotIndicator bar sits 0.2 above it. Shooting starts off, and the
	/// main camera serves as both the position and the direction reference.
	/// </summary>
	static Shooting Shooter(GameObject rig, GameObject sounds, GameObject mainCamera, Vector3 localPosition, GameObject projectile, int priority)
	{
		GameObject go = Make(projectile.name + "Shooter", rig.transform, localPosition);
		Paint(Make("ShotIndicator", go.transform, new Vector3(0, 0.2f, 0), "ShotIndicator"), TronBlue).transform.localScale = new Vector3(0.05f, 0.05f, 0.3f);
		Shooting s = go.AddComponent<Shooting>();
		s.isShooting = false;
		s.projectile = projectile;
		s.collisionPriority = priority;
		s.directionReferenceCamera = s.positionReferenceCamera = mainCamera;
		s.sound = Audio(sounds, projectile.name + "Shot");
		return s;
	}

	/// <summary>
	/// Every hittable object is tagged and painted, with a sphere collider of the given radius and
	/// a TargetCollision that holds the shared sounds, particle template and point text.
	/// </summary>
	static GameObject Hittable(GameObject templates, string name, Color color, string tag, float radius, AudioSource hit, AudioSource wrong, GameObject particles, GameObject pointText)
	{
		GameObject go = Make(name, templates.transform, Vector3.zero, tag);
		Paint(go, color);
		go.AddComponent<SphereCollider>().radius = radius;
		TargetCollision t = go.AddComponent<TargetCollision>();
		t.correctColorHitSound = hit;
		t.wrongColorHitSound = wrong;
		t.particleSystem = particles;
		t.pointText = pointText;
		return go;
	}

	/// <summary>
	/// Builds on Hittable with the Target tag and radius 1, then adds the PowerUp values. Its
	/// TargetCollision gets MusicLoop as the power-up trigger and a point value of 500. The
	/// power-up also gets its own ParticleSystem besides the shared particle template.
	/// </summary>
	static GameObject PowerUp(GameObject templates, string name, Color color, int advanceToSequence, Scene s, AudioSource hit, AudioSource wrong, GameObject particles, GameObject pointText, AudioSource spawnSound)
	{
		GameObject go = Hittable(templates, name, color, "Target", 1, hit, wrong, particles, pointText);
		PowerUp p = go.AddComponent<PowerUp>();
		p.advanceToSequence = advanceToSequence;
		p.spawnSound = spawnSound;
		go.GetComponent<TargetCollision>().musicLoopPowerupTrigger = s.musicLoop;
		go.GetComponent<TargetCollision>().pointValue = 500;
		go.AddComponent<ParticleSystem>();
		return go;
	}
}
