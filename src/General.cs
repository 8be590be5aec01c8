/*
 * Runs the title intro, the gaze-driven menus, pause and game over, and the high score list. Each
 * frame it publishes game time in milliseconds as millies, which beat-timed scripts read, and at
 * the end it calls GameSettings.update. A menu item is picked by casting a ray along the static
 * camera's forward direction: holding it on a "Menu" collider for menuActiviationTime seconds
 * fades the item toward tronBlue and then triggers it. Start must call GameSettings.initialize
 * before any menu shows, and game flow changes go through MusicLoop.
 */
using UnityEngine;
using System;
using System.Collections;

public class General : MonoBehaviour {

	public MusicLoop musicLoop;
	public GameObject menuContainer;
	public float menuDistance = 10;
	public float menuActiviationTime = 1f;
	public Color menuDefaultColor = Color.white;

	public Color tronBlue;

	public Material whiteMaterial;
	public Color white;
	public Material redMaterial;
	public Color red;
	public Material greenMaterial;
	public Color green;
	public Material orangeMaterial;
	public Color orange;

	/// <summary>
	/// DateTime.MaxValue means no item is being gazed at; any other value is when the current gaze
	/// began.
	/// </summary>
	private DateTime timestampLookedAtMenuItem = DateTime.MaxValue; 
	private GameObject menuItemLookedAt;

	/// <summary>
	/// Game time in ms; it stops advancing while Time.timeScale is 0, so beat schedules freeze
	/// during pause.
	/// </summary>
	public static long millies;
	public static Camera camera;

	private bool menuVisible;
	private bool gameOver;

	GameObject menuResume;
	Vector3 titleEndPos;
	TextMesh resultScore;
	TextMesh[] titles = new TextMesh[1];

	public int numberOfScores = 5;
	ArrayList oldScores = new ArrayList();
	GameObject scoreHolder;
	public GameObject scoreTemplate;

	bool introRunning;
	bool externalAppStarted;

	// Use this for initialization
	void Start () {
		white = whiteMaterial.color;
		red = redMaterial.color;
		green = greenMaterial.color;
		orange = orangeMaterial.color;

		menuResume = GameObject.Find ("MenuResume");
		scoreHolder = GameObject.Find ("ScoreHolder");
		resultScore = GameObject.Find ("ResultScore").GetComponent<TextMesh>();

		int i = 0;
		// Each title starts 20 units further back along -x per index (20, 40, …) and slides in
		// during the intro; titleEndPos holds the last title's resting place.
		foreach(GameObject go in GameObject.FindGameObjectsWithTag("Title")) {
			titles[i] = go.GetComponent<TextMesh>();
			titleEndPos = titles[i].transform.position;
			titles[i].transform.Translate(new Vector3(-1 -i, 0, 0) * 20f);
			i++;
		}

		GameSettings.initialize();
		setGameOverMenuVisible (false, -1);
		Screen.showCursor = false;
		introRunning = true;
	}

	// Update is called once per frame
	void Update () {
		millies =  (long)(Time.time * 1000);

		if(introRunning) {
			int i = 0;

			foreach(TextMesh t in titles) {
				float dist = (t.transform.position - titleEndPos).magnitude;
				t.transform.Translate(new Vector3(7, 0, 0) * Time.deltaTime);

				// Within 5 units of the end the title fades to alpha dist/5. Under 1 unit it
				// hides, and once the last title hides the intro ends and the start menu opens.
				if(dist < 5) {
					t.color = new Color(t.color.r, t.color.g, t.color.b, dist  / 5f);
					if(dist < 1) {
						t.gameObject.SetActive(false);
						if(i >= titles.Length - 1) {
							introRunning = false;
							setGameOverMenuVisible(true, -1);
							musicLoop.disassembleTurretParts();
						}
					}
				}
				i++;
			}
		}



		if (Input.GetKeyDown (KeyCode.Escape)) {
			exit();
		}


		if ( menuVisible ) {
			Ray r = new Ray(camera.transform.position, camera.transform.forward * menuDistance);
			Debug.DrawRay(camera.transform.position, camera.transform.forward * menuDistance);
			RaycastHit hit = new RaycastHit();
			
			Physics.Raycast(r, out hit, menuDistance);
			if(hit.collider != null) {
				if(hit.collider.gameObject.tag == "Menu") {
					// A new target, or the first hit after looking away, resets every menu colour
					// and restarts the timer; staying on the same item lets the percentage grow.
					if( timestampLookedAtMenuItem == DateTime.MaxValue || hit.collider.gameObject != menuItemLookedAt ) {
						foreach(Renderer rend in menuContainer.GetComponentsInChildren<Renderer>()) {
							rend.material.SetColor("_Color", menuDefaultColor );
						}
							
						timestampLookedAtMenuItem = DateTime.Now;
						menuItemLookedAt = hit.collider.gameObject;
					} else {
						GameObject g = hit.collider.gameObject;
							
						// Wall-clock DateTime keeps this timer running while timeScale is 0. With
						// a 1 s activation time, 0.5 s of gaze gives a 50% blend toward tronBlue.
						float percentage = (float)((DateTime.Now - timestampLookedAtMenuItem).TotalSeconds / menuActiviationTime);
						if(percentage >= 1) {
							if ( g == menuResume ) {
								setMenuVisible(false);
							} else if (g.name == "MenuNewGame") {
								// Starting anew mid-game ends the current game first.
								if( !gameOver ) {
									musicLoop.gameOver ();
								}
								musicLoop.newGame();
								setMenuVisible(false);
								gameOver = false;
							} else if (g.name == "MenuExit") {
								exit();
							} else if (g.name == "MenuFacebook" && !externalAppStarted) {
								Application.OpenURL("http://www.facebook.com/ExampleStudio");
								externalAppStarted = true;
							}	
						}
											
						g.renderer.material.SetColor("_Color", 
							new Color(
								menuDefaultColor.r + percentage * 
								( tronBlue.r - menuDefaultColor.r ),
								menuDefaultColor.g + percentage * 
								( tronBlue.g - menuDefaultColor.g ),
								menuDefaultColor.b + percentage * 
								( tronBlue.b - menuDefaultColor.b )
							));
					}
				}
			} else {
				// Looking at nothing clears the gaze timer and restores the default colours.
				timestampLookedAtMenuItem = DateTime.MaxValue;
				foreach(Renderer rend in menuContainer.GetComponentsInChildren<Renderer>()) {
					rend.material.SetColor("_Color", menuDefaultColor );
				}
			}
				
		} else if (!gameOver && Input.touchCount > 0) {
			// A touch during play opens the pause menu.
			setMenuVisible(true);
		}

		GameSettings.update();
	}
				
	private void exit() {
		if( !gameOver ) {
			musicLoop.gameOver ();
		}
		Debug.Log("yay exiting xxxx");

		Application.Quit();
	}

	/// <summary>
	/// Pause menu: clears the result text and shows Resume. timeScale 0 freezes time-based motion
	/// until the menu closes.
	/// </summary>
	private void setMenuVisible(bool visible) {
		resultScore.text = string.Empty;
		menuResume.SetActive ( true );

		timestampLookedAtMenuItem = DateTime.MaxValue;
		menuVisible = visible;
		menuContainer.SetActive(menuVisible);

		if(!menuVisible) {
			musicLoop.resumeGame();
			Time.timeScale = 1;
		} else {
			Time.timeScale = 0;
			musicLoop.pauseGame();
		}
	}

	void OnApplicationPause(bool pauseStatus) {
		if( !pauseStatus ) { 
			externalAppStarted = false;
			timestampLookedAtMenuItem = DateTime.MaxValue;
		}
	}

	/// <summary>
	/// Game-over menu: hides Resume because there is nothing to resume. A negative score, as passed
	/// at startup, shows no result.
	/// </summary>
	public void setGameOverMenuVisible(bool visible, int score) {
		updateHighScores ();

		if (score >= 0) {
			resultScore.text = "" + score;
		} else {
			resultScore.text = string.Empty;
		}
	
		menuVisible = visible;
		gameOver = visible;
		menuResume.SetActive ( !visible );
		menuContainer.SetActive(menuVisible);
	}

	/// <summary>
	/// Destroys the previous entries, sorts the scores ascending and walks down from the highest,
	/// stacking each entry one spacer (4x template height) further along local z. With 8 scores and
	/// numberOfScores 5, i runs 7 to 3.
	/// </summary>
	private void updateHighScores() {
		foreach ( GameObject go in oldScores) {
			Destroy( go );
		}
		oldScores = new ArrayList ();

		ArrayList old = this.musicLoop.readHighscores ();
		old.Sort ();

		float spacer = scoreTemplate.transform.localScale.y * 4;
		float posY = 0;
		for (int i = ( old.Count - 1); i >= 0; i--) { 
			GameObject NewObj = (GameObject)Instantiate(scoreTemplate);
			NewObj.transform.parent = scoreHolder.transform;
			NewObj.transform.localPosition = new Vector3 ( 0, 0, posY );
			NewObj.transform.localRotation = scoreTemplate.transform.localRotation;
			NewObj.transform.localScale = scoreTemplate.transform.localScale;
		
			TextMesh mesh = NewObj.GetComponent<TextMesh> ();
			// Entries are unboxed as int.
			mesh.text = "" + (int)old [i];

			posY = posY + spacer;
			oldScores.Add (NewObj);
			if( ( old.Count - i ) >= numberOfScores || i == 0) {
				break;
			}
		}
	}
}
