// Stand-in for the engine's player loop: the host side that a program (example/) or a test drives.
//   Host.Frame(dt)                 runs one frame of dt seconds
//   Host.SendApplicationPause(b)   sends OnApplicationPause(b) to the active scripts
//   Host.Clear()                   removes every object and resets time and input, for the next test
//   Host.SetAxis, PressKey, SetTouchCount   the player's input for the coming frame
//   Host.quitRequested             set by Application.Quit
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		internal class Call
		{
			public readonly MonoBehaviour target;
			public readonly string method;
			public readonly float at;

			public Call(MonoBehaviour target, string method, float at) { this.target = target; this.method = method; this.at = at; }
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Call> invokes = new List<Call>();
		internal static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();

		public static bool quitRequested { get; internal set; }

		/// Advances time, then Awake and Start of new scripts, Update, trigger messages, due invokes and
		/// destroys; last it clears this frame's key presses and mouse movement.
		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;

			foreach (MonoBehaviour m in behaviours.ToArray()) {
				if (!m.awoken && m && m.gameObject.activeInHierarchy) {
					m.awoken = true;
					m.SendMessage("Awake");
				}
			}
			foreach (MonoBehaviour m in behaviours.ToArray()) {
				if (m.awoken && !m.started && Runs(m)) {
					m.started = true;
					m.SendMessage("Start");
				}
			}
			foreach (MonoBehaviour m in behaviours.ToArray()) {
				if (m.started && Runs(m)) {
					m.SendMessage("Update");
				}
			}
			Physics.Step();

			List<Call> due = invokes.FindAll(c => c.at <= Time.time);
			due.Sort((a, b) => a.at.CompareTo(b.at));
			foreach (Call c in due) {
				if (invokes.Remove(c) && c.target) {
					c.target.SendMessage(c.method);
				}
			}

			foreach (KeyValuePair<Object, float> d in destroys.FindAll(d => d.Value <= Time.time)) {
				destroys.Remove(d);
				DestroyNow(d.Key);
			}

			Input.pressed.Clear();
			Input.axes.Clear();
		}

		static bool Runs(MonoBehaviour m) { return m && m.enabled && m.gameObject.activeInHierarchy; }

		static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go == null) {
				Component c = obj as Component;
				if (c) {
					c.destroyed = true;
					c.gameObject.components.Remove(c);
					behaviours.Remove(c as MonoBehaviour);
				}
				return;
			}
			go.transform.Attach(null);
			DestroyTree(go);
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform.children) {
				DestroyTree(child.gameObject);
			}
			foreach (Component c in go.components) {
				c.destroyed = true;
				behaviours.Remove(c as MonoBehaviour);
			}
			go.destroyed = true;
			objects.Remove(go);
		}

		public static void SendApplicationPause(bool pauseStatus)
		{
			foreach (MonoBehaviour m in behaviours.ToArray()) {
				if (Runs(m)) {
					m.SendMessage("OnApplicationPause", pauseStatus);
				}
			}
		}

		public static void Clear()
		{
			foreach (GameObject go in objects.ToArray()) {
				DestroyTree(go);
			}
			objects.Clear();
			behaviours.Clear();
			invokes.Clear();
			destroys.Clear();
			Physics.Reset();
			Input.pressed.Clear();
			Input.axes.Clear();
			Input.touchCount = 0;
			Time.time = 0;
			Time.deltaTime = 0;
			Time.timeScale = 1;
			quitRequested = false;
		}

		public static void SetAxis(string axisName, float value) { Input.axes[axisName] = value; }
		public static void PressKey(KeyCode key) { Input.pressed.Add(key); }
		public static void SetTouchCount(int count) { Input.touchCount = count; }
	}
}
