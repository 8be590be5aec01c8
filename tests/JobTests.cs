// One test for each job in the game's job list, played through the example's scene.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests
{
	/// <summary>
	/// Gives the cosine of the angle between the two directions: 1 when they point the same way, so
	/// a test for &gt; 0.999 means within about 2.6 degrees, and &lt; 0.999 means the direction has
	/// moved by more than that.
	/// </summary>
	static float Bearing(Vector3 a, Vector3 b) { return Vector3.Dot(a.normalized, b.normalized); }

	[Fact]
	public void IntroFadesIntoTheGameOverMenuWithTheBestScores()
	{
		// The numbers after the flag are the best scores already saved; the score list later
		// expects only the five highest of these seven, so 100 and 50 drop out.
		using (Play p = new Play(false, 100, 500, 300, 50, 700, 200, 400)) {
			p.Run(2.5f);
			TextMesh title = GameObject.Find("Title").GetComponent<TextMesh>();
			// An alpha strictly between 0.01 and 0.99 means that 2.5 seconds in, the title is
			// partway through its fade, not fully shown or gone.
			Assert.InRange(title.color.a, 0.01f, 0.99f);
			Assert.False(p.s.general.menuContainer.activeSelf);
			p.Run(2);
			Assert.False(title.gameObject.activeSelf);
			Assert.True(p.s.general.menuContainer.activeSelf);
			Assert.Null(GameObject.Find("MenuResume"));
			Assert.All(new[] { "MenuNewGame", "MenuExit", "MenuFacebook" }, n => Assert.NotNull(GameObject.Find(n)));
			Transform holder = GameObject.Find("ScoreHolder").transform;
			// The rows are ordered by their local z rather than by child order, so the check
			// follows where each score is placed in the list and not the order the children were
			// made in.
			string[] shown = holder.Cast<Transform>().OrderBy(t => t.localPosition.z).Select(t => t.GetComponent<TextMesh>().text).ToArray();
			Assert.Equal(new[] { "700", "500", "400", "300", "200" }, shown);
			p.Run(3);
			GameObject part = GameObject.Find("TurretBase");
			// While the menu shows, the turret base has no parent; after a new game it is under
			// Turret.
			Assert.Null(part.transform.parent);
			Assert.InRange((part.transform.position - p.s.general.menuContainer.transform.position).magnitude, 2, 4);
			Quaternion before = part.transform.rotation;
			p.Run(1);
			// One more second must turn the base by more than about 2.6 degrees, which is what
			// makes it count as spinning.
			Assert.True(Bearing(before * Vector3.forward, part.transform.forward) < 0.999f);
		}
	}

	[Fact]
	public void LookingAtNewGameStartsAGame()
	{
		using (Play p = new Play()) {
			p.Run(3);
			Renderer item = GameObject.Find("MenuNewGame").renderer;
			p.AimAt(item.transform.position);
			p.Run(0.05f);
			// The sleeps let wall-clock time pass between very short frames; the colour check
			// falls between the two sleeps, and the menu must be gone after the second.
			System.Threading.Thread.Sleep(30);
			p.Run(0.02f);
			// Red falling while blue stays at exactly 1 is what a fade from white toward a blue
			// gives.
			Assert.True(item.material.color.r < 0.9f && item.material.color.b == 1, "fades toward tronBlue");
			System.Threading.Thread.Sleep(40);
			p.Run(0.02f);
			Assert.False(p.s.general.menuContainer.activeSelf);
			Assert.Equal(0, p.s.musicLoop.sequenceIndex);
			Assert.Equal(GameSettings.maxEnergy, GameSettings.energy);
			Assert.Equal(0, GameSettings.score);
			Assert.Equal(GameObject.Find("Turret").transform, GameObject.Find("TurretBase").transform.parent);
			p.Run(1);
			Assert.NotEmpty(p.Targets());
		}
	}

	[Fact]
	public void ATouchPausesAndResumeGoesOn()
	{
		using (Play p = new Play()) {
			p.NewGame();
			p.Run(2);
			p.Touch();
			Assert.True(p.s.general.menuContainer.activeSelf);
			Assert.NotNull(GameObject.Find("MenuResume"));
			// Pausing sets timeScale to 0, so the two seconds run below must leave game time, the
			// beat and the energy exactly as they were.
			Assert.Equal(0, Time.timeScale);
			Assert.False(p.s.musicLoop.musicA.isPlaying);
			int beat = p.s.musicLoop.beatInSequence, energy = GameSettings.energy;
			float time = Time.time;
			p.Run(2);
			Assert.Equal(beat, p.s.musicLoop.beatInSequence);
			Assert.Equal(energy, GameSettings.energy);
			Assert.Equal(time, Time.time);
			p.Gaze("MenuResume");
			Assert.False(p.s.general.menuContainer.activeSelf);
			Assert.Equal(1, Time.timeScale);
			Assert.True(p.s.musicLoop.musicA.isPlaying);
			p.Run(1);
			Assert.NotEqual(beat, p.s.musicLoop.beatInSequence);
		}
	}

	[Fact]
	public void EscapeEndsTheGameAndQuits()
	{
		// the boss sequence starts with the boss's suspense music, before any swarmer is made
		foreach (int startSequence in new[] { 0, 7 }) {
			using (Play p = new Play()) {
				// Each start sequence gets a fresh Play, so the second pass starts from the boss
				// sequence with nothing carried over.
				p.NewGame(startSequence);
				GameSettings.score = 1234;
				Host.PressKey(KeyCode.Escape);
				// The key press must be handled within this single frame.
				Host.Frame(1 / 60f);
				Assert.True(Host.quitRequested);
				// This Play was given no saved scores, so the saved list holds only this game's
				// score.
				Assert.Equal(new[] { "1234" }, p.Saved());
			}
		}
	}

	[Fact]
	public void MouseTurnsTheTurretWithinThePitchLimit()
	{
		using (Play p = new Play()) {
			p.Run(0.1f);
			Host.SetAxis("Mouse X", 10);
			// A Mouse Y of 100 is far past the pitch limit, so the pitch must stop at
			// maxPitchAngle.
			Host.SetAxis("Mouse Y", 100);
			Host.Frame(1 / 60f);
			Vector3 angles = GameObject.Find("Turret").transform.localEulerAngles;
			Assert.Equal(30, angles.y, 3);
			// The pitch limit is read back as 360 minus the limit because Euler angles come back
			// in the range 0 to 360, so a tilt the other way shows as a large angle; the third
			// argument is the number of decimal places compared.
			Assert.Equal(360 - p.s.axisControl.maxPitchAngle, angles.z, 3);
		}
		// With the flag set, the checks below expect General.camera to be CameraRight, with the
		// regular main camera switched off and no Dive_Camera.
		using (Play p = new Play(true)) {
			p.Run(0.1f);
			Assert.Equal("CameraRight", General.camera.name);
			Assert.False(p.s.axisControl.regularMainCamera.activeSelf);
			Assert.Null(GameObject.Find("Dive_Camera"));
			p.AimAt(new Vector3(-10, 3, 4));
			p.Run(0.05f);
			// Both Camera.main and the regular camera must face within about 2.6 degrees of where
			// General.camera looks.
			Assert.True(Bearing(General.camera.transform.forward, Camera.main.transform.forward) > 0.999f);
			Assert.True(Bearing(General.camera.transform.forward, p.s.axisControl.regularMainCamera.transform.forward) > 0.999f);
			General.camera.transform.localPosition = new Vector3(0, 0.3f, 0);
			p.Run(0.05f);
			// The crosshair's local height must match the camera's 0.3 exactly after one short
			// run.
			Assert.Equal(0.3f, GameObject.Find("RiftCrosshair").transform.localPosition.y);
		}
	}

	[Fact]
	public void EachBeatFiresTheSequencesShooterTowardTheAim()
	{
		using (Play p = new Play()) {
			p.NewGame();
			MusicLoop m = p.s.musicLoop;
			Assert.True(m.whiteProjectileShooter.visible);
			Assert.False(m.redProjectileShooter.visible);
			Assert.True(m.musicA.isPlaying);
			// The shooter's first child is its indicator, whose z scale is the width that must
			// change within 0.6 seconds.
			Transform indicator = m.whiteProjectileShooter.transform.Cast<Transform>().First();
			float width = indicator.localScale.z;
			p.Run(0.6f);
			Assert.NotEqual(width, indicator.localScale.z);
			p.Run(0.6f);
			GameObject shot = GameObject.FindGameObjectsWithTag("Projectile").First();
			// The aim point lies targetDistanceRadius along the camera's view from the camera's
			// position.
			Vector3 aim = General.camera.transform.forward * GameSettings.targetDistanceRadius + General.camera.transform.position;
			// The projectile's local up axis must point from the shooter to the aim point, so that
			// axis is its direction of travel.
			Assert.True(Bearing(shot.transform.rotation * Vector3.up, aim - m.whiteProjectileShooter.transform.position) > 0.999f);
			Assert.Equal(Scene.White, shot.renderer.material.color);
		}
	}

	[Fact]
	public void TargetGroupsAppearAheadWithoutOverlapNewGameClearsThemAndGameOverCollapsesThem()
	{
		using (Play p = new Play()) {
			p.NewGame();
			p.Run(10);
			GameObject[] targets = p.Targets();
			Assert.InRange(targets.Length, 4, p.s.targetGenerator.maxTargets);
			foreach (GameObject t in targets) {
				// Every target sits at targetDistanceRadius from the world origin, to two decimal
				// places, and on the negative-x side.
				Assert.Equal(GameSettings.targetDistanceRadius, t.transform.position.magnitude, 2);
				Assert.True(t.transform.position.x < 0);
				// Each pair of targets must be more than 2 units apart, which is the no-overlap
				// rule.
				Assert.All(targets.Where(o => o != t), o => Assert.True((o.transform.position - t.transform.position).magnitude > 2));
			}
			p.Touch();
			p.Gaze("MenuNewGame");
			// The implicit bool of a destroyed object is false, so this checks that every old
			// target was destroyed by the new game.
			Assert.All(targets, t => Assert.False(t));
			// Aiming along +x and running briefly must bring targets again.
			p.AimAt(new Vector3(10, 0, 0));
			p.Run(0.1f);
			Assert.NotEmpty(p.Targets());
			GameSettings.energy = 0;
			// With energy at 0 the game ends, and four seconds later no targets remain.
			p.Run(4);
			Assert.Empty(p.Targets());
		}
	}

	[Fact]
	public void AShotOfTheTargetsColourScoresWithCombo()
	{
		using (Play p = new Play()) {
			p.NewGame();
			GameObject[] targets = p.Targets();
			AudioSource hit = targets[0].GetComponent<TargetCollision>().correctColorHitSound;
			for (int i = 0; i < 3; i++) {
				p.Shot(p.s.musicLoop.whiteProjectileShooter.projectile, targets[i].transform.position);
				p.Run(0.1f);
			}
			// The three hits in a row are expected to score 100, then 110, then 140, a total of
			// 350.
			Assert.Equal(100 + 110 + 140, GameSettings.score);
			Assert.Equal("350", GameSettings.uiScore.text);
			Assert.Equal(3, GameSettings.comboCounter);
			// After the third hit in the combo, the hit sound plays at pitch 1.1.
			Assert.Equal(1.1f, hit.pitch);
			Assert.True(hit.isPlaying);
			// One of the point labels shows the combo count of 3.
			Assert.Contains("3", UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(t => t.name == "PointText(Clone)").Select(t => t.text));
			Assert.NotNull(GameObject.Find("Particles(Clone)"));
			// A shot of the wrong colour must leave the score at 350 and reset the combo to 0.
			p.Shot(p.s.musicLoop.redProjectileShooter.projectile, targets[3].transform.position);
			p.Run(0.1f);
			Assert.Equal(350, GameSettings.score);
			Assert.Equal(0, GameSettings.comboCounter);
		}
	}

	[Fact]
	public void EnergyDrainsEveryBeatAndRefillFlashesTheTurret()
	{
		using (Play p = new Play()) {
			p.NewGame();
			p.Run(0.1f);
			int before = GameSettings.energy;
			// convertBeatToMS(4) divided by 1000 is the length of four beats in seconds, and after
			// it the energy must equal the starting value plus four times
			// initialEnergyReductionPerBeat.
			p.Run(GameSettings.convertBeatToMS(4) / 1000f);
			Assert.Equal(before + 4 * GameSettings.initialEnergyReductionPerBeat, GameSettings.energy);
			GameSettings.energy = 5000;
			// A correct hit worth 1000 adds that much to energy: 5000 becomes 6000.
			GameSettings.correctColorHit(1000, null);
			Assert.Equal(6000, GameSettings.energy);
			p.Run(0.3f);
			Color turret = GameObject.Find("TurretBase").renderer.material.color;
			Assert.True(turret.r > 0.8f && turret.b < 0.3f, "turret flashes in the new-energy colour");
			GameSettings.energy = 5000;
			p.Run(1);
			Transform[] elements = GameObject.Find("EnergyBar").transform.Cast<Transform>().ToArray();
			// The bar has ten elements; at energy 5000, element 3 must be thicker than 0.015 in z
			// and element 7 thinner than 0.005.
			Assert.Equal(10, elements.Length);
			Assert.True(elements[3].localScale.z > 0.015f && elements[7].localScale.z < 0.005f);
			GameSettings.energy = 0;
			p.Run(0.1f);
			// Energy at 0 ends the game, which shows the menu again.
			Assert.True(p.s.general.menuContainer.activeSelf);
		}
	}

	[Fact]
	public void GameOverSavesTheScoreAndShowsItWithTheBest()
	{
		using (Play p = new Play(false, 900)) {
			p.NewGame();
			GameSettings.score = 450;
			GameSettings.energy = 0;
			p.Run(0.1f);
			// The saved list and the score rows both put the earlier best of 900 ahead of this
			// game's 450.
			Assert.Equal(new[] { "900", "450" }, p.Saved());
			Assert.Equal("450", GameObject.Find("ResultScore").GetComponent<TextMesh>().text);
			Assert.Equal(new[] { "900", "450" }, GameObject.Find("ScoreHolder").transform.Cast<Transform>().Select(t => t.GetComponent<TextMesh>().text));
			int beat = p.s.musicLoop.beatInSequence;
			p.Run(2);
			// After game over, the beat must not move over two seconds.
			Assert.Equal(beat, p.s.musicLoop.beatInSequence);
		}
	}

	[Fact]
	public void ThePowerUpCanBeShotOnItsBeatAndMovesTheGameOn()
	{
		using (Play p = new Play()) {
			p.NewGame();
			PowerUp powerUp = null;
			// Polls every tenth of a second until a PowerUp exists.
			while (powerUp == null) {
				p.Run(0.1f);
				powerUp = UnityEngine.Object.FindObjectsOfType<PowerUp>().FirstOrDefault();
			}
			// beatInSequence has already moved one past the beat the power-up came on, so it came
			// on beat 14.
			Assert.Equal(14, p.s.musicLoop.beatInSequence - 1);
			Assert.False(powerUp.isActivated);
			p.Shot(p.s.musicLoop.whiteProjectileShooter.projectile, powerUp.transform.position);
			p.Run(0.1f);
			// A shot before the power-up is activated must leave it in place.
			Assert.True(powerUp);
			// Steps one frame at a time so the check happens on beat 16 itself, when the power-up
			// must be activated.
			while (p.s.musicLoop.beatInSequence != 16) {
				p.Run(1 / 60f);
			}
			Assert.True(powerUp.isActivated);
			Assert.True(powerUp);
			p.Shot(p.s.musicLoop.whiteProjectileShooter.projectile, powerUp.transform.position);
			p.Run(0.5f);
			Assert.False(powerUp);
			Assert.Equal(1, p.s.musicLoop.sequenceIndex);
			// the new sequence starts with the next measure
			p.Run(GameSettings.convertBeatToMS(p.s.musicLoop.measureDurationInBeats) / 1000f);
			Assert.True(p.s.musicLoop.redProjectileShooter.visible);
			// The next sequence raises the drain per beat by 7 percent, cut down to a whole
			// number.
			Assert.Equal((int)(GameSettings.initialEnergyReductionPerBeat * 1.07f), GameSettings.energyReductionPerBeat);
		}
	}

	[Fact]
	public void TheBossRushesInAndItsShockwaveCostsEnergy()
	{
		using (Play p = new Play()) {
			p.NewGame(7);
			Boss boss = p.s.boss;
			Assert.Equal(Boss.Stage.SuspenseBeforeIntro, boss.stage);
			Assert.True(boss.musicSuspense.isPlaying && boss.musicSuspense.loop);
			// Twelve beats of suspense lead to the intro, and 3.5 beats more to orbiting.
			p.Run(GameSettings.convertBeatToMS(12) / 1000f);
			Assert.Equal(Boss.Stage.Intro, boss.stage);
			p.Run(GameSettings.convertBeatToMS(3.5f) / 1000f);
			Assert.Equal(Boss.Stage.Orbiting, boss.stage);
			// The boss must be at x = -28, to one decimal place.
			Assert.Equal(-28, boss.transform.position.x, 1);
			Assert.False(p.s.musicLoop.whiteProjectileShooter.visible);
			Assert.Equal(3, boss.orbiterHolder.currentOrbiters);
			// With three swarmers turned into orbiters, the rest of maxSwarmers stay under the
			// boss as Swarmer components.
			Assert.Equal(boss.maxSwarmers - 3, boss.GetComponentsInChildren<Swarmer>().Length);
			p.Run(GameSettings.convertBeatToMS(8) / 1000f);
			Assert.True(p.s.musicLoop.HomingMissileShooter.visible);
			int energy = GameSettings.energy;
			// Steps frame by frame so the 3.5 beats below are counted from the start of the
			// shockwave.
			while (boss.stage != Boss.Stage.Shockwave) {
				p.Run(1 / 60f);
			}
			p.Run(GameSettings.convertBeatToMS(3.5f) / 1000f);
			// The shockwave must take exactly a tenth of maxEnergy and leave no orbiters.
			Assert.Equal(energy - GameSettings.maxEnergy / 10, GameSettings.energy);
			Assert.Equal(0, boss.orbiterHolder.currentOrbiters);
		}
	}

	[Fact]
	public void ScenePartsSpinPulseAndTurnInsideOut()
	{
		using (Play p = new Play()) {
			p.Run(0.1f);
			Transform holder = p.s.boss.orbiterHolder.transform;
			Quaternion before = holder.rotation;
			p.Run(1);
			// Acos of the bearing is in radians; times Rad2Deg, the holder must have turned
			// between 44 and 47 degrees in one second.
			Assert.InRange(Math.Acos(Bearing(before * Vector3.up, holder.rotation * Vector3.up)) * Mathf.Rad2Deg, 44, 47);
			Light light = GameObject.Find("InteriorLight").GetComponent<Light>();
			float low = 1, high = 0;
			// Samples the light each frame for half a second; it must dip below 0.45 and rise
			// above 0.95 in that time.
			for (int i = 0; i < 30; i++) {
				p.Run(1 / 60f);
				low = Math.Min(low, light.intensity);
				high = Math.Max(high, light.intensity);
			}
			Assert.True(low < 0.45f && high > 0.95f);
			Mesh mesh = GameObject.Find("Arena").GetComponent<MeshFilter>().mesh;
			// All arena normals point down, and the first triangle's first two indices are
			// swapped, which reverses its winding, so the mesh faces inward.
			Assert.All(mesh.normals, n => Assert.Equal(-Vector3.up, n));
			Assert.Equal(new[] { 1, 0, 2 }, mesh.GetTriangles(0));
			Transform[] elements = GameObject.Find("EnergyBar").transform.Cast<Transform>().ToArray();
			// Energy bar elements are laid out with increasing world z.
			Assert.True(elements[1].position.z > elements[0].position.z);
		}
	}
}
