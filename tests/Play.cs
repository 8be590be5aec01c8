// Test helper: builds the example's scene on a clean world, with the high-score file in a temporary folder,
// and plays it as a player would: frames, aiming, gazing at menu items, shooting at a point.
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Play : IDisposable
{
	public readonly Scene s;
	public readonly string folder = Path.Combine(Path.GetTempPath(), "turret-test-" + Guid.NewGuid().ToString("N"));

	public Play(bool rift = false, params int[] savedScores)
	{
		Host.Clear();
		GameSettings.comboTimeoutInS = GameSettings.initialComboTimeoutInS;
		GameSettings.pointsNeededForNewEnergyElement = 1000;
		GameSettings.pointsForNewEnergyElement = 0;
		GameSettings.comboOverAtTime = -1;
		Directory.CreateDirectory(folder);
		MusicLoop.highScoreFile = Path.Combine(folder, "config.btr");
		if (savedScores.Length > 0) {
			File.WriteAllLines(MusicLoop.highScoreFile, Array.ConvertAll(savedScores, x => "" + x));
		}
		s = Scene.Build(rift, false);
		s.general.menuActiviationTime = 0.05f;
	}

	public void Run(float seconds)
	{
		for (float t = 0; t < seconds; t += 1 / 60f) {
			Host.Frame(1 / 60f);
		}
	}

	/// Turns the aim (mouse axes, or the Rift camera) toward a point and runs a frame.
	public void AimAt(Vector3 point)
	{
		Transform eye = General.camera.transform;
		Vector3 d = (point - eye.position).normalized, f = eye.forward;
		float yaw = (Mathf.Atan2(d.z, -d.x) - Mathf.Atan2(f.z, -f.x)) * Mathf.Rad2Deg, pitch = (Mathf.Asin(d.y) - Mathf.Asin(f.y)) * Mathf.Rad2Deg;
		if (s.axisControl.useRift) {
			eye.Rotate(Vector3.up, yaw, Space.World);
			eye.Rotate(new Vector3(1, 0, 0), -pitch, Space.Self);
		} else {
			Host.SetAxis("Mouse X", yaw / s.axisControl.mouseSensitivity);
			Host.SetAxis("Mouse Y", pitch / s.axisControl.mouseSensitivity);
		}
		Host.Frame(1 / 60f);
	}

	/// A touch on the screen for a few frames.
	public void Touch()
	{
		Host.SetTouchCount(1);
		Run(0.05f);
		Host.SetTouchCount(0);
	}

	/// Looks at a menu item until its activation time has passed.
	public void Gaze(string item)
	{
		AimAt(GameObject.Find(item).transform.position);
		Run(0.05f);
		Thread.Sleep((int)(s.general.menuActiviationTime * 1000) + 30);
		Host.Frame(1 / 60f);
	}

	/// Waits out the intro, looks at New Game, then turns away from the targets, so that only a test's shots hit.
	public void NewGame(int startSequence = 0)
	{
		s.musicLoop.startSequence = startSequence;
		Run(3);
		Gaze("MenuNewGame");
		AimAt(new Vector3(10, 0, 0));
	}

	/// Reaches the laser sequence as the game does: from sequence 5, through its power-up.
	public void LaserSequence()
	{
		NewGame(5);
		s.musicLoop.powerUpCollected(s.musicLoop.laserPowerUp.GetComponent<PowerUp>());
		while (s.musicLoop.currentSequence.laserToggleTimes == null) {
			Host.Frame(1 / 60f);
		}
	}

	/// Puts a copy of a projectile template at a point, as a shot arriving there.
	public GameObject Shot(GameObject template, Vector3 at, int priority = 10)
	{
		GameObject p = (GameObject)UnityEngine.Object.Instantiate(template, at, Quaternion.identity);
		p.AddComponent<Projectile>().collisionPriority = priority;
		return p;
	}

	public GameObject[] Targets() { return GameObject.FindGameObjectsWithTag("Target"); }
	public string[] Saved() { return File.Exists(MusicLoop.highScoreFile) ? File.ReadAllLines(MusicLoop.highScoreFile) : new string[0]; }

	public void Dispose()
	{
		Host.Clear();
		Directory.Delete(folder, true);
	}
}
