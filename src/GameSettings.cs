/*
 * Holds the scoring, combo and energy rules as static state shared by all callers, and converts
 * beats to time at a fixed tempo. initialize must run first: it finds the score text, energy bar
 * and refill bar by tag, and every energy change pushes its ratio into that bar. The hit handlers
 * change the score, combo count and refill points. update ends a combo once its deadline passes
 * and eases the refill bar toward the collected fraction.
 */
using UnityEngine;

public class GameSettings : MonoBehaviour {

	public static float targetDistanceRadius = 20f;
	public static float beatsPerMinute = 135f;

	/// <summary>
	/// At 135 BPM, 3 beats is (int)(180000/135) = 1333 ms, so a combo lapses about 1.333 s after
	/// the last correct hit.
	/// </summary>
	public static float initialComboTimeoutInS = convertBeatToMS( 3 ) / 1000f;
	public static float comboTimeoutInS = initialComboTimeoutInS;
	public static TextMesh uiScore;
	public static EnergyBarGenerator energyBar;
	private static GameObject energyRefillBar;
	private static float energyRefillBarFullWidth;

	public static int maxEnergy = 10000;
	public static int initialEnergyReductionPerBeat = -70;
	public static int energyReductionPerBeat = initialEnergyReductionPerBeat;
	public static int pointsNeededForNewEnergyElement = 1000;
	public static int pointsForNewEnergyElement = 0;
	public static float difficultyFactor = 1.0f;
	public static int score = 0;
	public static int energy = maxEnergy;
	public static int comboCounter = 0;
	/// <summary>
	/// Game time at which the running combo ends; -1 means no combo is pending.
	/// </summary>
	public static float comboOverAtTime = -1;

	public static void initialize() {
		uiScore = GameObject.FindGameObjectWithTag ("UIScore").GetComponentInChildren<TextMesh> ();
		energyBar = GameObject.FindGameObjectWithTag ("EnergyBar").GetComponent<EnergyBarGenerator> ();
		energyRefillBar = GameObject.FindGameObjectWithTag ("EnergyRefillBar");
		// The full z scale is captured once so that update can size the refill bar as a fraction
		// of it.
		energyRefillBarFullWidth = energyRefillBar.transform.localScale.z;
		newGame ();
	}

	public static void update() {
		if (comboOverAtTime != -1 && Time.time >= comboOverAtTime) {
			setComboOver ();
			updateUI ();
		}

		// This guard keeps the division below away from a zero threshold; without a threshold the
		// bar eases down to zero width.
		if( pointsNeededForNewEnergyElement > 0.1f ) {
			energyRefillBar.transform.localScale = Vector3.Lerp ( 
				energyRefillBar.transform.localScale, 
				new Vector3(
					energyRefillBar.transform.localScale.x, 
					energyRefillBar.transform.localScale.y, 
					energyRefillBarFullWidth * pointsForNewEnergyElement / pointsNeededForNewEnergyElement
					), 
				Time.deltaTime * 10);
		} else {
			energyRefillBar.transform.localScale = Vector3.Lerp ( 
				energyRefillBar.transform.localScale, 
				new Vector3(
					energyRefillBar.transform.localScale.x, 
					energyRefillBar.transform.localScale.y, 
					0
					), 
				Time.deltaTime * 10);
		}
	}

	public static void setComboOver() {
		comboCounter = 0;
		pointsForNewEnergyElement = 0;
		comboOverAtTime = -1;
	}

	public static void newGame() {
		score = 0;
		comboCounter = 0;
		difficultyFactor = 1.0f;
		energy = maxEnergy;
		energyReductionPerBeat = initialEnergyReductionPerBeat;
		updateUI ();
	}
 
	/// <summary>
	/// The integer overload truncates: 1 beat at 135 BPM is 60000/135 = 444.44, returned as 444 ms.
	/// </summary>
	public static int convertBeatToMS( int beat ) {
		return (int)( beat * 60000 / beatsPerMinute );
	}

	public static float convertBeatToMS( float beat ) {
		return ( beat * 60000 / beatsPerMinute );
	}

	/// <summary>
	/// Units per second needed to cross targetDistanceRadius in the given beats: 20/60*135/0.5 =
	/// 90.
	/// </summary>
	public static float convertSpeedInBeatsToSpeedInS( float timeInBeats ) {
		return ( targetDistanceRadius / 60 * beatsPerMinute / timeInBeats );
	}


	public static void correctColorHit(int points, TextMesh gui) {
		// Points grow with the square of the combo count before this hit and with the square of
		// difficultyFactor. For 100 points at combo 3 and factor 1: 100*(1+0.9) = 190.
		int pointsAdded = (int)(points * ( 1 + comboCounter * comboCounter / 10f ) * difficultyFactor * difficultyFactor);
		comboCounter++;
		// Refill uses the already incremented counter and a gentler /20 curve. The first hit of a
		// combo, worth 100, adds 100*(1+1/20) = 105.
		addEnergyRefill( (int)(points * (1 + comboCounter * comboCounter / 20f)) );


		addPoints ( pointsAdded, gui );
		// Each correct hit pushes the combo deadline forward from now.
		comboOverAtTime = Time.time + comboTimeoutInS; 

		updateUI();
	}

	public static void neutralColorHit(int points, TextMesh gui) {
		// Neutral and wrong hits both break the combo and reset refill progress.
		setComboOver();
		addPoints ( points, gui );
		updateUI();
	}

	public static void wrongColorHit(int points, TextMesh gui) {
		setComboOver();
		// Scores nothing but still passes through addPoints so the popup text gets destroyed.
		addPoints ( 0, gui );
		updateUI();
	}

	private static void addPoints(int pointsAdded, TextMesh gui) {
		score += pointsAdded;

		if( gui != null ) {
			// The popup shows the combo count only above 1 and is enlarged by 1 + count/10 (combo
			// 5 gives 1.5x). It is destroyed after one second either way.
			if( comboCounter > 1 ) {
				gui.text = "" + comboCounter;
				gui.gameObject.transform.localScale *= ( 1f + comboCounter / 10f );
				gui.gameObject.SetActive(true);
			}
			Destroy(gui.gameObject, 1f);
		}
	}

	private static void updateUI() {
		if( uiScore != null ) {
			uiScore.text = "" + score;
		}

		// Zero deltas re-clamp energy, refresh the bar and re-check the refill threshold without
		// changing any totals.
		addEnergy ( 0 );
		addEnergyRefill(0);
	}

	public static void addEnergyRefill(int delta) {
		if(pointsNeededForNewEnergyElement > 0) {
			pointsForNewEnergyElement += delta;

			if(pointsForNewEnergyElement >= pointsNeededForNewEnergyElement) {
				// A full refill restores one bar segment's worth: 10000 / 10 segments = 1000
				// energy. Progress is then cleared and MusicLoop is told.
				addEnergy( maxEnergy / energyBar.elements );
				pointsForNewEnergyElement = 0;

				MusicLoop.energyRefilled();
			}
		}
	}

	public static void addEnergy(int delta) {
		energy += delta;
		// The ratio is computed in float before clamping, and energy itself is pinned to
		// 0..maxEnergy.
		float ratio = 1.0f * energy / maxEnergy;

		if(ratio > 1) {
			ratio = 1;
			energy = maxEnergy;
		} else if(ratio < 0 ) {
			ratio = 0;
			energy = 0;
		}

		energyBar.setEnergyPercentage ( ratio );
	}

	private static Color convertHealthRatioToColor(float healthRatio) {
		// Blends red to green through yellow: ratio 0.25 gives R 1, G 0.5; ratio 0.75 gives R 0.5,
		// G 1.
		float R = healthRatio < 0.5f ? 1.0f : (1.0f - healthRatio) * 2;
		float G = healthRatio > 0.5f ? 1.0f : healthRatio * 2;
		float B = 0.0f;
		return(new Color(R, G, B, 1.0f));
	} 
}
