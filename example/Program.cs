// The start: builds the scene and runs it in real time, about 60 frames a second, until the game quits.
// Keys: arrows aim (mouse axes; with --rift or --dive they turn that VR camera, standing in for head tracking),
// space is a touch, Esc is Escape. About twice a second, when something changed, it prints what a player sees.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		bool rift = Array.IndexOf(args, "--rift") >= 0, dive = Array.IndexOf(args, "--dive") >= 0;
		Scene scene = Scene.Build(rift, dive);
		Host.Frame(0);
		Stopwatch clock = Stopwatch.StartNew();
		double last = 0, nextReport = 0;
		string shown = null;
		while (!Host.quitRequested) {
			Host.SetTouchCount(0);
			while (!Console.IsInputRedirected && Console.KeyAvailable) {
				Press(Console.ReadKey(true).Key, rift || dive);
			}
			double now = clock.Elapsed.TotalSeconds;
			Host.Frame((float)Math.Min(now - last, 0.1));
			last = now;
			if (now >= nextReport) {
				nextReport = now + 0.5;
				string line = Report(scene);
				if (line != shown) {
					Console.WriteLine(line);
					shown = line;
				}
			}
			Thread.Sleep(15);
		}
	}

	static void Press(ConsoleKey key, bool vr)
	{
		float yaw = key == ConsoleKey.RightArrow ? 1 : (key == ConsoleKey.LeftArrow ? -1 : 0);
		float pitch = key == ConsoleKey.UpArrow ? 1 : (key == ConsoleKey.DownArrow ? -1 : 0);
		if (key == ConsoleKey.Escape) {
			Host.PressKey(KeyCode.Escape);
		} else if (key == ConsoleKey.Spacebar) {
			Host.SetTouchCount(1);
		} else if (vr) {
			General.camera.transform.Rotate(Vector3.up, yaw * 3, Space.World);
			General.camera.transform.Rotate(new Vector3(1, 0, 0), -pitch * 3, Space.Self);
		} else {
			Host.SetAxis("Mouse X", Input.GetAxis("Mouse X") + yaw);
			Host.SetAxis("Mouse Y", Input.GetAxis("Mouse Y") + pitch);
		}
	}

	/// The active texts, the energy level, and the menu item under the crosshair or the bearing of the nearest target.
	static string Report(Scene scene)
	{
		List<string> parts = new List<string>();
		foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>()) {
			if (t.text != "") {
				parts.Add(t.name.Replace("(Clone)", "") + " " + t.text);
			}
		}
		parts.Add("energy " + (100 * GameSettings.energy / GameSettings.maxEnergy) + "%");
		Transform eye = General.camera.transform;
		RaycastHit hit;
		if (Physics.Raycast(new Ray(eye.position, eye.forward), out hit, scene.general.menuDistance) && hit.collider.tag == "Menu") {
			parts.Add("looking at " + hit.collider.name);
		} else {
			float best = 360;
			string nearest = null;
			foreach (GameObject target in GameObject.FindGameObjectsWithTag("Target")) {
				Vector3 d = eye.InverseTransformDirection(target.transform.position - eye.position);
				float right = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, up = Mathf.Atan2(d.y, Mathf.Sqrt(d.x * d.x + d.z * d.z)) * Mathf.Rad2Deg;
				if (Mathf.Abs(right) + Mathf.Abs(up) < best) {
					best = Mathf.Abs(right) + Mathf.Abs(up);
					nearest = string.Format("nearest {0} {1:F0}° {2}, {3:F0}° {4}", target.name.Replace("(Clone)", ""),
						Mathf.Abs(right), right < 0 ? "left" : "right", Mathf.Abs(up), up < 0 ? "down" : "up");
				}
			}
			if (nearest != null) {
				parts.Add(nearest);
			}
		}
		return string.Join(" | ", parts);
	}
}
