// Tests of the rules that the jobs rest on, grouped by the part of the game that holds them.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class GameSettingsRules
{
	[Fact]
	public void ComboPointsRefillAndTimeout()
	{
		using (Play p = new Play()) {
			p.NewGame();
			// The difficulty factor is set after NewGame, so both hits below are scored with a
			// factor of 2.
			GameSettings.difficultyFactor = 2;
			GameSettings.correctColorHit(100, null);
			// The second hit of a combo is worth more than the first: 400 and then 440 points, and
			// 105 and then 119 refill points, which the two asserts below add up.
			GameSettings.correctColorHit(100, null);
			Assert.Equal(400 + 440, GameSettings.score);
			Assert.Equal(105 + 119, GameSettings.pointsForNewEnergyElement);
			// Run steps in frames of 1/60 s, so this stays just short of the combo timeout and the
			// combo count of 2 still holds.
			p.Run(GameSettings.comboTimeoutInS - 0.1f);
			Assert.Equal(2, GameSettings.comboCounter);
			// Once the timeout passes, the combo count and the refill points that built up go back
			// to zero together.
			p.Run(0.2f);
			Assert.Equal(0, GameSettings.comboCounter);
			Assert.Equal(0, GameSettings.pointsForNewEnergyElement);
			GameSettings.correctColorHit(100, null);
			// A neutral hit after a correct one leaves the combo at zero, and it adds its plain 50
			// points. The correct hit adds 400 again, as the first hit of a new combo did.
			GameSettings.neutralColorHit(50, null);
			Assert.Equal(0, GameSettings.comboCounter);
			Assert.Equal(400 + 440 + 400 + 50, GameSettings.score);
		}
	}

	[Fact]
	public void EnergyStaysWithinBoundsAndNoRefillInBossMode()
	{
		using (Play p = new Play()) {
			// A few frames let the scene start before energy is changed.
			p.Run(0.1f);
			// Energy is clamped at both ends: far too much gives maxEnergy, and far too little
			// gives 0.
			GameSettings.addEnergy(5000);
			Assert.Equal(GameSettings.maxEnergy, GameSettings.energy);
			GameSettings.addEnergy(-20000);
			Assert.Equal(0, GameSettings.energy);
			// A negative threshold is the state this test treats as boss mode. In it a refill
			// neither adds energy nor counts refill points.
			GameSettings.pointsNeededForNewEnergyElement = -1;
			GameSettings.addEnergyRefill(5000);
			Assert.Equal(0, GameSettings.energy);
			Assert.Equal(0, GameSettings.pointsForNewEnergyElement);
		}
	}

	[Fact]
	public void BeatConversions()
	{
		// The int overload gives whole milliseconds from 444.444 ms per beat: 16 beats are 7111.1
		// ms, which comes out as 7111.
		Assert.Equal(444, GameSettings.convertBeatToMS(1));
		Assert.Equal(7111, GameSettings.convertBeatToMS(16));
		Assert.Equal(444.444f, GameSettings.convertBeatToMS(1f), 3);
		Assert.Equal(90, GameSettings.convertSpeedInBeatsToSpeedInS(0.5f), 3);
	}
}

public class MusicLoopRules
{
	[Fact]
	public void BombAndLaserSequencesMoveOnByThemselves()
	{
		// Each pair is a starting sequence and the index the loop must reach without any player
		// action. Each pair gets a fresh Play, so no state carries over.
		foreach (int[] jump in new[] { new[] { 2, 3 }, new[] { 4, 5 }, new[] { 6, 7 } }) {
			using (Play p = new Play()) {
				if (jump[0] == 6) {
					// Sequence 6 is only reached through the laser power-up, which LaserSequence
					// collects from sequence 5.
					p.LaserSequence();
				} else {
					p.NewGame(jump[0]);
				}
				// After 15 beats the starting sequence still runs, and 2 beats later it has moved
				// on, so it ends between beat 15 and beat 17.
				p.Run(GameSettings.convertBeatToMS(15) / 1000f);
				Assert.Equal(jump[0], p.s.musicLoop.sequenceIndex);
				if (jump[0] == 2) {
					// the sequence's last bomb has no next shot to indicate
					Assert.Equal(0, p.s.musicLoop.whiteBombShooter.transform.Cast<Transform>().First().localScale.z);
				}
				p.Run(GameSettings.convertBeatToMS(2) / 1000f);
				Assert.Equal(jump[1], p.s.musicLoop.sequenceIndex);
			}
		}
	}

	[Fact]
	public void ThePowerUpComesOnlyAfterTheSequencesCount()
	{
		using (Play p = new Play()) {
			p.NewGame();
			// Up to beat 30 there is no power-up and targets are still generated. By beat 31.5
			// exactly one power-up is out and target generation has stopped. By beat 33.5 the
			// uncollected power-up is gone.
			p.Run(GameSettings.convertBeatToMS(30) / 1000f);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<PowerUp>());
			Assert.True(p.s.targetGenerator.generateTargets);
			p.Run(GameSettings.convertBeatToMS(1.5f) / 1000f);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<PowerUp>());
			Assert.False(p.s.targetGenerator.generateTargets);
			p.Run(GameSettings.convertBeatToMS(2) / 1000f);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<PowerUp>());
		}
	}

	[Fact]
	public void HighScoresRoundTripThroughTheFile()
	{
		using (Play p = new Play()) {
			// The high-score file lives in the test's own temporary folder and does not exist yet,
			// so nothing is read back.
			p.Run(0.1f);
			Assert.Empty(p.s.musicLoop.readHighscores());
			p.NewGame();
			GameSettings.score = 70;
			p.s.musicLoop.gameOver();
			// After game over the menu is gazed at again to start a second game, whose score of 30
			// is saved after the 70.
			p.Gaze("MenuNewGame");
			GameSettings.score = 30;
			p.s.musicLoop.gameOver();
			Assert.Equal(new object[] { 70, 30 }, p.s.musicLoop.readHighscores().ToArray());
		}
	}
}

public class ShootingRules
{
	[Fact]
	public void BombsBurstIntoGrowingExplosions()
	{
		using (Play p = new Play()) {
			// Sequence 2 shoots bombs, and one has burst within a second.
			p.NewGame(2);
			p.Run(1);
			GameObject explosion = GameObject.Find("ExplosionSphere(Clone)");
			Assert.Equal("Explosion", explosion.tag);
			float scale = explosion.transform.localScale.x;
			p.Run(0.2f);
			Assert.True(explosion.transform.localScale.x > scale);
			p.Run(1);
			// A destroyed Unity object compares as false, so this checks that the explosion
			// removed itself within the next second.
			Assert.False(explosion);
		}
	}

	[Fact]
	public void TheLaserSwitchesAtItsTimes()
	{
		using (Play p = new Play()) {
			p.LaserSequence();
			// The beam is off at 1.9 s into the laser sequence, on by 2.2 s and off again by 5.4
			// s. GameObject.Find only returns active objects.
			p.Run(1.9f);
			Assert.Null(GameObject.Find("LaserBeam(Clone)"));
			p.Run(0.3f);
			Assert.NotNull(GameObject.Find("LaserBeam(Clone)"));
			p.Run(3.2f);
			Assert.Null(GameObject.Find("LaserBeam(Clone)"));
		}
	}

	[Fact]
	public void TheHomingMissileBendsTowardTheAim()
	{
		using (Play p = new Play()) {
			p.NewGame();
			Shooting homing = p.s.musicLoop.HomingMissileShooter;
			homing.appear();
			homing.shoot();
			p.Run(0.05f);
			GameObject missile = GameObject.Find("HomingMissile(Clone)");
			// The missile's local up axis is used as its heading.
			Vector3 before = missile.transform.rotation * Vector3.up;
			// NewGame left the aim toward +x. Turning it to a point with positive z must swing the
			// heading's z part up by more than 0.01 within 0.1 s.
			p.AimAt(new Vector3(-10, 0, 5));
			p.Run(0.1f);
			Vector3 after = missile.transform.rotation * Vector3.up;
			Assert.True(after.z > before.z + 0.01f);
		}
	}
}

public class TargetCollisionRules
{
	[Fact]
	public void TheHighestPriorityShotDecidesTheColour()
	{
		using (Play p = new Play()) {
			p.NewGame();
			GameObject[] targets = p.Targets();
			GameObject white = p.s.musicLoop.whiteProjectileShooter.projectile, red = p.s.musicLoop.redProjectileShooter.projectile;
			// Two shots land on the same target in one frame, and the higher priority wins. Red
			// with priority 20 takes the target and scores nothing.
			p.Shot(white, targets[0].transform.position, 10);
			p.Shot(red, targets[0].transform.position, 20);
			p.Run(0.1f);
			Assert.Equal(0, GameSettings.score);
			Assert.False(targets[0]);
			// With the priorities swapped, white wins and scores 100.
			p.Shot(white, targets[1].transform.position, 20);
			p.Shot(red, targets[1].transform.position, 10);
			p.Run(0.1f);
			Assert.Equal(100, GameSettings.score);
			// An explosion sphere counts as a hit too, and it extends the combo to 2.
			p.Shot(p.s.musicLoop.whiteBombShooter.explosionSphere, targets[2].transform.position);
			p.Run(0.1f);
			Assert.Equal(2, GameSettings.comboCounter);
		}
	}
}

public class BossRules
{
	/// <summary>
	/// Starts a game at sequence 7 and runs 16 beats until the boss orbits. The caller must dispose
	/// the returned Play.
	/// </summary>
	static Play Orbiting()
	{
		Play p = new Play();
		p.NewGame(7);
		p.Run(GameSettings.convertBeatToMS(16) / 1000f);
		Assert.Equal(Boss.Stage.Orbiting, p.s.boss.stage);
		return p;
	}

	static void HitOrbiter(Play p)
	{
		// The homing missile template is used as a shot on the first orbiter, and 0.1 s is given
		// for the collision.
		Swarmer orbiter = p.s.boss.orbiterHolder.GetComponentsInChildren<Swarmer>().First();
		p.Shot(p.s.musicLoop.HomingMissileShooter.projectile, orbiter.transform.position);
		p.Run(0.1f);
	}

	[Fact]
	public void AComboOfThreeOrbiterHitsMakesTheBossVulnerable()
	{
		using (Play p = Orbiting()) {
			// The orbiters ease out from the swarmers' spots to their orbit, 120 degrees apart, so that each shot touches one.
			p.Run(2);
			HitOrbiter(p);
			HitOrbiter(p);
			Assert.Equal(Boss.Stage.Orbiting, p.s.boss.stage);
			// Three orbiters start the stage, so two hits leave one and the third makes the boss
			// vulnerable.
			Assert.Equal(1, p.s.boss.orbiterHolder.currentOrbiters);
			HitOrbiter(p);
			Assert.Equal(Boss.Stage.Vulnerable, p.s.boss.stage);
			// After 5.5 beats the vulnerable stage ends and all three orbiter slots are filled
			// again.
			p.Run(GameSettings.convertBeatToMS(5.5f) / 1000f);
			Assert.Equal(Boss.Stage.Orbiting, p.s.boss.stage);
			Assert.Equal(3, p.s.boss.orbiterHolder.currentOrbiters);
		}
	}

	[Fact]
	public void SwarmersThatRanLowInOneFightAreAllBackInTheNext()
	{
		using (Play p = Orbiting()) {
			Boss boss = p.s.boss;
			// each combo turns three more swarmers into orbiters, and the third collapse finds fewer than minSwarmers
			for (int i = 0; i < 3; i++) {
				// The first round only waits for the orbiters to ease out. Later rounds first wait
				// out the 5.5-beat vulnerable stage as well.
				p.Run(i == 0 ? 2 : GameSettings.convertBeatToMS(5.5f) / 1000f + 2);
				HitOrbiter(p);
				HitOrbiter(p);
				HitOrbiter(p);
			}
			p.Run(1);
			// maxHealth missile hits on the boss, 0.05 s apart, kill it, and 4 s later it is gone.
			for (int i = 0; i < boss.maxHealth; i++) {
				p.Shot(p.s.musicLoop.HomingMissileShooter.projectile, boss.transform.position);
				p.Run(0.05f);
			}
			p.Run(4);
			Assert.Equal(Boss.Stage.Gone, boss.stage);
			// the game goes on from the first sequence; the laser power-up leads on to the boss again
			p.s.musicLoop.powerUpCollected(p.s.musicLoop.laserPowerUp.GetComponent<PowerUp>());
			while (boss.stage != Boss.Stage.Orbiting) {
				p.Run(0.5f);
			}
			// Even after swarmers ran short, the next fight has at least 12 again.
			Assert.True(UnityEngine.Object.FindObjectsOfType<Swarmer>().Length >= 12);
		}
	}

	[Fact]
	public void EachHitCostsHealthAndChangesTrackUntilTheBossDiesAndEverythingResets()
	{
		using (Play p = Orbiting()) {
			Boss boss = p.s.boss;
			Transform side1 = GameObject.Find("Side1").transform;
			// Side1's local position is kept, to check that it moves while the boss dies and is
			// put back after.
			Vector3 side = side1.localPosition;
			// Setting the stage directly skips the orbiter combo.
			boss.setStage(Boss.Stage.Vulnerable);
			string[] tracks = new string[4];
			for (int i = 0; i < 5; i++) {
				int score = GameSettings.score;
				p.Shot(p.s.musicLoop.HomingMissileShooter.projectile, boss.transform.position);
				p.Run(0.05f);
				// Each hit must add more than half of pointScorePerHit.
				Assert.True(GameSettings.score > score + boss.pointScorePerHit / 2);
				if (i < 4) {
					// After hit i the boss track is BossLoop(i+1). The fifth hit is checked
					// separately, since it leaves no track.
					tracks[i] = p.s.musicLoop.currentSequence.musicTracks[0].clip.name;
				}
			}
			Assert.Equal(new[] { "BossLoop1", "BossLoop2", "BossLoop3", "BossLoop4" }, tracks);
			Assert.Equal(Boss.Stage.Dying, boss.stage);
			Assert.Null(p.s.musicLoop.currentSequence.musicTracks[0]);
			p.Run(1);
			Assert.NotEqual(side, side1.localPosition);
			p.Run(3);
			// After dying the boss is inactive, and the loop is back at sequence 0 with difficulty
			// 1.2. The combo timeout, the refill threshold and the targets are restored, and no
			// swarmers are left.
			Assert.Equal(Boss.Stage.Gone, boss.stage);
			Assert.False(boss.gameObject.activeSelf);
			Assert.Equal(side, side1.localPosition);
			Assert.Equal(0, p.s.musicLoop.sequenceIndex);
			Assert.Equal(1.2f, GameSettings.difficultyFactor, 3);
			Assert.Equal(GameSettings.initialComboTimeoutInS, GameSettings.comboTimeoutInS);
			Assert.Equal(1000, GameSettings.pointsNeededForNewEnergyElement);
			Assert.Empty(boss.GetComponentsInChildren<Swarmer>());
			Assert.True(p.s.musicLoop.currentSequence.targetSequence.Count > 0);
		}
	}
}

public class OrbiterHolderRules
{
	[Fact]
	public void OrbitersFillFreeSlotsAndCollapseIntoTheCentre()
	{
		using (Play p = new Play()) {
			p.Run(0.1f);
			OrbiterHolder holder = p.s.boss.orbiterHolder;
			// Four bare swarmers are added to three slots, so the fourth stays without a parent.
			// Those that are placed get the Target tag and sit at orbitRadius.
			Swarmer[] swarmers = Enumerable.Range(0, 4).Select(i => new GameObject("s" + i).AddComponent<Swarmer>()).ToArray();
			foreach (Swarmer s in swarmers) {
				holder.addOrbiter(s);
			}
			Assert.Equal(3, holder.currentOrbiters);
			Assert.Null(swarmers[3].transform.parent);
			Assert.Equal("Target", swarmers[0].tag);
			Assert.Equal(holder.orbitRadius, swarmers[1].swarmingLocalPosition.magnitude, 3);
			holder.orbiterDestroyed(swarmers[1]);
			// Destroying an orbiter frees its slot, and the next swarmer takes exactly that slot's
			// position.
			holder.addOrbiter(swarmers[3]);
			Assert.Equal(swarmers[1].swarmingLocalPosition, swarmers[3].swarmingLocalPosition);
			// Collapse retags the orbiters and then removes them within 2 s. swarmers[1] is left
			// out of the check because it was already removed.
			holder.collapse();
			Assert.Equal("BossSwarmer", swarmers[0].tag);
			p.Run(2);
			Assert.Equal(0, holder.currentOrbiters);
			Assert.False(swarmers[0] || swarmers[2] || swarmers[3]);
		}
	}
}

public class GeneralMenuRules
{
	[Fact]
	public void LookingAwayResetsTheColoursAndFacebookOpensOnceUntilResumed()
	{
		using (Play p = new Play()) {
			// Opening a URL shows up as a console line starting with "OpenURL". Console.Out is
			// captured here and put back in the finally block.
			StringWriter output = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(output);
			try {
				p.Run(3);
				p.Gaze("MenuFacebook");
				// A second gaze at Facebook opens nothing more.
				p.Gaze("MenuFacebook");
				Assert.Single(output.ToString().Split('\n'), l => l.StartsWith("OpenURL"));
				Renderer item = GameObject.Find("MenuFacebook").renderer;
				Assert.NotEqual(Color.white, item.material.color);
				// Looking away sets the item's colour back to white.
				p.AimAt(new Vector3(-10, 0, 0));
				p.Run(0.05f);
				Assert.Equal(Color.white, item.material.color);
				// Resuming the application allows Facebook to open again.
				Host.SendApplicationPause(false);
				p.Gaze("MenuFacebook");
				Assert.Equal(2, output.ToString().Split('\n').Count(l => l.StartsWith("OpenURL")));
			} finally {
				Console.SetOut(console);
			}
		}
	}

	[Fact]
	public void ExitEndsARunningGameAndQuits()
	{
		using (Play p = new Play()) {
			p.NewGame();
			p.Touch();
			GameSettings.score = 80;
			// the gaze moves on to Exit after more than half the activation time on another item
			p.s.general.menuActiviationTime = 1;
			p.AimAt(GameObject.Find("MenuFacebook").transform.position);
			p.Run(0.05f);
			Thread.Sleep(600);
			p.AimAt(GameObject.Find("MenuExit").transform.position);
			p.Run(0.05f);
			Thread.Sleep(600);
			p.Run(0.05f);
			Assert.False(Host.quitRequested);
			// A full gaze of 1030 ms on Exit requests quitting and saves the running score of 80.
			p.Gaze("MenuExit");
			Assert.True(Host.quitRequested);
			Assert.Equal(new[] { "80" }, p.Saved());
		}
	}
}
