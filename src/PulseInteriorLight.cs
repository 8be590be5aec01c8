/*
 * Pulses this object's light once every everyXBeats beats, swinging intensity between 40% and 100%
 * of its starting value.
 */
using UnityEngine;

public class PulseInteriorLight : MonoBehaviour {

	public float everyXBeats = 1f;

	float duration;
	float initialIntensity;

	void Start () {
		// One beat at 135 BPM gives a period of about 0.444 s.
		duration = GameSettings.convertBeatToMS (everyXBeats) / 1000;
		initialIntensity = this.light.intensity;
	}
	
	void Update () {
		float t = Time.time / duration * 2 * Mathf.PI;
		float pulse = Mathf.Sin ( -t ) * 0.3f + 0.7f;
		this.light.intensity = pulse * initialIntensity;
	} 
}
