// Stand-in for the engine's standard-assets image effect GlowEffect (a camera glow): it keeps the intensity
// that the game sets and draws nothing.
using UnityEngine;

public class GlowEffect : MonoBehaviour
{
	public float glowIntensity = 1.5f;
}
