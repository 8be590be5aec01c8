/*
 * Runs a beat-synced shooter game loop. Each frame, Update compares General.millies with
 * nextBeatStartsMS to fire the shooter listed for the current beat of currentSequence, and
 * compares it with nextMusicLoopStartsMS to end a loop through sequenceOver and restart the loop's
 * tracks. Start builds the level list once, but currentSequence stays null until newGame loads
 * one, so no beats play before then. Power-ups, direct jumps and boss kills only set sequenceIndex
 * through startNewSequence, and the new sequence takes over at the next loop boundary. The same
 * Update also animates turret parts and tints them, and scores are appended to a text file.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class MusicLoop : MonoBehaviour {
    public AudioSource musicA;
    public AudioSource musicB;
    public AudioSource musicC;
    public AudioSource musicBomb;
    public AudioSource musicLaser;
    public AudioSource musicMelody;
    public AudioSource assembleSound;
    public AudioSource disassembleSound;

    /// <summary>
    /// Number of beats in one loop. It sets the length of every shooter list built in Start and the
    /// loop length used for the loop-boundary timing.
    /// </summary>
    public int measureDurationInBeats = 16;
    /// <summary>
    /// Plain text file holding one integer score per line. saveHighscore appends to it and
    /// readHighscores parses it.
    /// </summary>
    public static string highScoreFile = Application.persistentDataPath + "/config.btr";
    private long nextBeatStartsMS = 0;
    private long nextMusicLoopStartsMS = 999;
    /// <summary>
    /// Time origin of the beat grid. Beat and loop boundaries snap to whole multiples of their
    /// length counted from this value.
    /// </summary>
    private long milliesOffset = 0;
    /// <summary>
    /// Indexed by sequenceIndex, by Sequence.insteadOfPowerUpJumpDirectlyToSequence and by
    /// PowerUp.advanceToSequence, so the order of the Add calls in Start fixes those indices.
    /// </summary>
    private ArrayList levelSequences = new ArrayList();
    private ArrayList visiblePowerUps = new ArrayList();
    /// <summary>
    /// Next entry of currentSequence.laserToggleTimes to wait for. Each time one is crossed,
    /// laserOn flips.
    /// </summary>
    private int laserToggleIndex = 0;
    private bool laserOn = false;
    /// <summary>
    /// Index into currentSequence.shooters for the next beat. It is reset to 0 at every loop
    /// boundary.
    /// </summary>
    public int beatInSequence = 0;
    /// <summary>
    /// Loops completed since the last startNewSequence. It is compared with
    /// powerUpAvailableAfterXSequences to decide when a power-up or direct jump happens.
    /// </summary>
    private int sequenceCounter = 0;
    /// <summary>
    /// Level to load at the next loop boundary. currentSequence only follows it in sequenceOver and
    /// newGame.
    /// </summary>
    public int sequenceIndex = 0;
    public int startSequence = 0;
    public Sequence currentSequence;
    
    public Shooting whiteProjectileShooter;
    public Shooting redProjectileShooter;
    public Shooting whiteBombShooter;
    public Shooting redBombShooter;
    public Shooting laserShooter;
    public Shooting HomingMissileShooter;
    public Shooting[] allShooters;
    
    public GameObject redPowerUp;
    public GameObject whiteBombPowerUp;
    public GameObject redBombPowerUp;
    public GameObject laserPowerUp;

    public GenerateTargets targetGen;

    private bool gamePaused = false;

    private General general;
    private bool powerUpSpawned = false;
    /// <summary>
    /// turretParts and the four arrays below are parallel, sharing one index per part.
    /// </summary>
    private GameObject[] turretParts;
    private Transform[] turretPartsParents;
    private Vector3[] turretDisassemblePositions;
    private Vector3[] turretAssemblePositions;
    private Quaternion[] turretAssembleRotations;
    private bool disassembleTurret = false;
    private bool assembleTurret = false;
    /// <summary>
    /// Static so that energyRefilled can set it. 2 selects the energy color, 3 the laser color, 4
    /// the power-up color and anything else the default; Update drops it back to 0 once the tint
    /// arrives.
    /// </summary>
    private static int colorStatus = 0;
    private Color currentColor;
    private Color turretDefaultColor;
    private Color turretNewEnergyColor;
    private Color turretLaserColor;
    private Color turretPowerUpColor;
    private Boss boss;
    /// <summary>
    /// Stops the boss intro from starting again while the boss sequence is still current after the
    /// kill.
    /// </summary>
    private bool bossDead = false;
    // Use this for initialization
    void Start () {
        general = FindObjectOfType<General>();
        turretParts = GameObject.FindGameObjectsWithTag("Turret");
        // The assemble pose is simply each part's local transform and parent at startup.
        turretPartsParents = new Transform[turretParts.GetLength(0)];        
        turretAssemblePositions = new Vector3[turretParts.GetLength(0)];
        turretDisassemblePositions = new Vector3[turretParts.GetLength(0)];
        turretAssembleRotations = new Quaternion[turretParts.GetLength(0)];
        int partIndex = 0;
	    foreach(GameObject t in turretParts) {
            turretAssemblePositions[partIndex] = t.transform.localPosition;
            turretAssembleRotations[partIndex] = t.transform.localRotation;
            turretPartsParents[partIndex] = t.transform.parent;
            // A zero-speed Rotation is added so that assembleTurretParts can later find it with
            // GetComponent and keep its speed at 0.
            Rotation rotation = t.AddComponent<Rotation>();
            rotation.speed = 0;
            partIndex++;
        }

        allShooters = new Shooting[6];
        allShooters[0] = whiteProjectileShooter;
        allShooters[1] = redProjectileShooter;
        allShooters[2] = whiteBombShooter;
        allShooters[3] = redBombShooter;
        allShooters[4] = laserShooter;
        allShooters[5] = HomingMissileShooter;

        turretDefaultColor = general.tronBlue;
        turretPowerUpColor = general.tronBlue;
        turretNewEnergyColor = general.red;
        turretLaserColor = general.green;

        boss = GameObject.FindGameObjectWithTag("Boss").GetComponent<Boss>();
        boss.setStage(Boss.Stage.Gone);

        // Three target kinds built from the shooters' projectile colors. They are reused across
        // every targetSequence below.
        Target b = new Target(whiteProjectileShooter.projectileColor, 100);
        Target r = new Target(redProjectileShooter.projectileColor, 200);
        Target l = new Target(laserShooter.projectileColor, 300);

        ArrayList shooters = new ArrayList();
        //1. sequence 1
        for (int i = 0; i < measureDurationInBeats; i++ ) {
            if(i%2 == 1) {
                shooters.Add(whiteProjectileShooter);
            } else {
                shooters.Add(null);
            }
        }
        ArrayList targetSequence = new ArrayList();
        
        //same notes all the time
        for (int i = 0; i < 4; i++) {
            targetSequence.Add(b);
        }

        
        
        // After 2 loops the red power-up can spawn. -1 means no direct jump, and targets spawn
        // every 4 beats.
        levelSequences.Add(new Sequence(shooters, musicA, targetSequence, 2, redPowerUp, -1, 4));

        //2. sequence
        shooters = new ArrayList();
        for(int i = 0; i < measureDurationInBeats; i++) {
            // i%8==7 is tested first, so beats 7 and 15 go to red while the other odd beats stay
            // white.
            if(i%8 == 7) {
                shooters.Add(redProjectileShooter);
            } else if(i%2 == 1) {                
                shooters.Add(whiteProjectileShooter);
            } else {
                shooters.Add(null);
            }
        }
        targetSequence = new ArrayList();
        for (int i = 0; i < 4; i++) {
            if (i < 3) {
                targetSequence.Add(b);
            } else {
                targetSequence.Add(r);
            }
        }
        levelSequences.Add(new Sequence(shooters, musicB, targetSequence, 2, whiteBombPowerUp, -1, 4));

        //3. sequence
        shooters = new ArrayList();
        for (int i = 0; i < measureDurationInBeats; i++) {
            if (i == 0) {            
                shooters.Add(whiteBombShooter);
            } else {                
                shooters.Add(null);
            }
        }
        targetSequence = new ArrayList();
        for (int i = 0; i < 4; i++) {           
            targetSequence.Add(b);            
        }
        // Has no power-up. Once sequenceCounter reaches 1, the loop boundary jumps straight to
        // index 3.
        levelSequences.Add(new Sequence(shooters, musicBomb, targetSequence, 1, null, 3, 2));

        //4. sequence
        shooters = new ArrayList();
        for (int i = 0; i < measureDurationInBeats; i++) {
            if (i % 8 == 7) {
                shooters.Add(redProjectileShooter);                
            } else if (i % 2 == 1 || i == 6 || i == 14) {
                shooters.Add(whiteProjectileShooter);                
            } else {
                shooters.Add(null);
            }
        }
        targetSequence = new ArrayList();
        for (int i = 0; i < 4; i++) {            
            if (i == 0 || i == 3) {
                targetSequence.Add(b);
            } else {
                targetSequence.Add(r);
            }
        }
        // Both tracks are started together at each loop boundary.
        AudioSource[] tracks4 = { musicA, musicMelody };  
        levelSequences.Add(new Sequence(shooters, tracks4, targetSequence, 2, redBombPowerUp, -1, 4));

        //5. sequence
        shooters = new ArrayList();
        for (int i = 0; i < measureDurationInBeats; i++) {
            if (i == 0) {
                shooters.Add(redBombShooter);
            } else {
                shooters.Add(null);
            }
        }
        targetSequence = new ArrayList();
        for (int i = 0; i < 4; i++) {            
            targetSequence.Add(r);
        }
        // Jumps to index 5 after one loop.
        levelSequences.Add(new Sequence(shooters, musicBomb, targetSequence, 1, null, 5, 4));

        //6. sequence
        shooters = new ArrayList();
        for (int i = 0; i < measureDurationInBeats; i++) {
            if (i % 8 == 7) {
                shooters.Add(redProjectileShooter);
            } else if (i % 2 == 1 || i == 6 || i == 14) {
                shooters.Add(whiteProjectileShooter);
            } else {
                shooters.Add(null);
            }
        }
        targetSequence = new ArrayList();
        targetSequence.Add(b);
        targetSequence.Add(r);
        targetSequence.Add(l);
        targetSequence.Add(b);
        AudioSource[] tracks6 = { musicB, musicMelody };
        levelSequences.Add(new Sequence(shooters, tracks6, targetSequence, 2, laserPowerUp, -1, 4));

        //7. sequence
        targetSequence = new ArrayList();        
        for (int i = 0; i < 2; i++) {
            targetSequence.Add(l);            
        }
        // Has no shooter list, because firing is driven by laserToggleTimes. After one loop it
        // jumps to index 7, the boss sequence.
        Sequence seq7 = new Sequence(null, musicLaser, targetSequence, 1, null, 7, 2);
        ArrayList laserToggleTimes = new ArrayList();
        // Milliseconds from loop start, with laserOn starting false. The laser turns on at 2000,
        // off at 3200, on at 3300, off at 3500, on at 3600, off at 5300 and on at 5500, and the
        // last entry forces it off.
        laserToggleTimes.Add(2000f); laserToggleTimes.Add(3200f); laserToggleTimes.Add(3300f); laserToggleTimes.Add(3500f); laserToggleTimes.Add(3600f);
        laserToggleTimes.Add(5300f); laserToggleTimes.Add(5500f); laserToggleTimes.Add(7000f);
        seq7.laserToggleTimes = laserToggleTimes;
        levelSequences.Add(seq7);

        //boss sequence
        shooters = new ArrayList();
        for (int i = 0; i < measureDurationInBeats; i++) {
                shooters.Add(null);            
        }
        targetSequence = new ArrayList();                        
        // The cast picks the single-track constructor, so musicTracks holds one null entry, which
        // the play loops skip. Jump target 0 is used by bossKilled.
        Sequence seq8 = new Sequence(shooters, (AudioSource)null, targetSequence, -1, null, 0, -1);
        seq8.isBoss = true;
        levelSequences.Add(seq8);            
        
    }
	
	// Update is called once per frame
    void Update() {
        // pauseGame inside gameOver sets gamePaused, so this runs gameOver only once.
        if (GameSettings.energy <= 0 && !gamePaused) {
            gameOver();
        }

        //turret animation
        if (assembleTurret) {
            int idx = 0;
            foreach (GameObject t in turretParts) {
                if (t.name != "GUIFrame") {
                    t.transform.localPosition = Vector3.Lerp(t.transform.localPosition, turretAssemblePositions[idx], Time.deltaTime * 5);
                    t.transform.localRotation = Quaternion.Lerp(t.transform.localRotation, turretAssembleRotations[idx], Time.deltaTime * 5);
                }               
                idx++;
            }
        } else if (disassembleTurret) {
            // The flag is cleared, then set again while any part is more than 0.1 from its target,
            // so the animation stops once every part is close.
            disassembleTurret = false;
            int idx = 0;
            foreach (GameObject t in turretParts) {
                if (t.name != "GUIFrame") {
                    t.transform.localPosition = Vector3.Lerp(t.transform.localPosition, turretDisassemblePositions[idx], Time.deltaTime);
                    if ((t.transform.localPosition - turretDisassemblePositions[idx]).magnitude > 0.1f) {
                        disassembleTurret = true;
                    }
                }                
                idx++;
            }
        }



        if (!gamePaused) {
            if (currentSequence != null) {
                // Starts the boss intro once when the boss sequence becomes current, and stops
                // target spawning by collapsing existing targets toward the boss.
                if (boss != null && currentSequence.isBoss && boss.stage == Boss.Stage.Gone && !bossDead) {
                    boss.setStage(Boss.Stage.SuspenseBeforeIntro);
                    targetGen.generateTargets = false;
                    targetGen.collapseAllTargets(boss.orbiterHolder.gameObject.transform.position);
                }
                if (currentSequence.laserToggleTimes != null && currentSequence.laserToggleTimes.Count > 0 && laserToggleIndex < currentSequence.laserToggleTimes.Count) {
                    colorStatus = 3;
                    // Time elapsed in the current loop, since nextMusicLoopStartsMS minus the loop
                    // length is when the loop began. For example, with an 8000 ms loop, the next
                    // loop at 20000 and now at 14000, this gives 2000, which fires the first
                    // toggle.
                    float msInStep = (General.millies + GameSettings.convertBeatToMS(measureDurationInBeats) - nextMusicLoopStartsMS);
                    if(msInStep >= (float)currentSequence.laserToggleTimes[laserToggleIndex]) {
                        laserOn = !laserOn;
                        laserToggleIndex++;
                        if(laserToggleIndex >= currentSequence.laserToggleTimes.Count) {
                            laserOn = false;
                        }
                        if(laserOn) {
                            laserShooter.shoot();
                        } else {
                            laserShooter.stopLaser();
                        }
                    }
                    
                }

                if (General.millies >= nextBeatStartsMS) {
                    // Snaps the next beat onto the grid even if this frame is late. With a 500 ms
                    // beat, offset 0 and now 1030: 1030+500−30 = 1500.
                    nextBeatStartsMS = General.millies + GameSettings.convertBeatToMS(1) - ((General.millies - milliesOffset) % GameSettings.convertBeatToMS(1));

                    // Laser sequences skip per-beat shooting.
                    if(currentSequence.laserToggleTimes == null || currentSequence.laserToggleTimes.Count == 0) {
                        Shooting shooter = (Shooting)currentSequence.shooters[beatInSequence];
                        if (shooter != null) {
                            shooter.shoot();
                            // The shot countdown is computed here only for shooters with no sound
                            // lead time.
                            if (shooter.soundOffsetBeforeShotMS == 0) {
                                // Walks forward, wrapping, to this shooter's next slot, with
                                // beatIndicator counting beats until then. White firing at beat 1
                                // finds beat 3, giving 2. The shooter was read from this list, so
                                // a plain wrap always finds it again.
                                int searchIndex = beatInSequence + 1;
                                if (searchIndex >= currentSequence.shooters.Count) {
                                    searchIndex = 0;
                                }
                                int beatIndicator = 1;
                                while (currentSequence.shooters[searchIndex] != shooter) {
                                    searchIndex++;
                                    beatIndicator++;
                                    if (searchIndex >= currentSequence.shooters.Count) {
                                        // If this loop ends in a direct jump, the search continues
                                        // in the target sequence's list from slot 0. A shooter
                                        // absent there gives beatIndicator 0.
                                        if (currentSequence.insteadOfPowerUpJumpDirectlyToSequence > -1 && sequenceCounter >= currentSequence.powerUpAvailableAfterXSequences) {
                                            Sequence seq = (Sequence)levelSequences[currentSequence.insteadOfPowerUpJumpDirectlyToSequence];
                                            if (currentSequence.isBoss) {
                                                seq = currentSequence;
                                            }
                                            searchIndex = 0;
                                            while (seq.shooters[searchIndex] != shooter) {
                                                searchIndex++;
                                                beatIndicator++;
                                                if (searchIndex >= seq.shooters.Count) {
                                                    beatIndicator = 0;
                                                    break;
                                                }
                                            }
                                            break;
                                        } else {
                                            searchIndex = 0;
                                        }
                                    }
                                }
                                // Beats until the next shot plus the sound lead, converted to
                                // seconds.
                                shooter.indicateNextShot((GameSettings.convertBeatToMS(beatIndicator) + shooter.soundOffsetBeforeShotMS) / 1000f);
                            }
                        } else {
                            // An empty slot also stops any running laser.
                            laserShooter.stopLaser();
                        }
                    }
                        
                    
                    // Spawns at most one power-up per loop, because powerUpSpawned is reset in
                    // sequenceOver. It appears on the first listed beat after enough loops, and
                    // target generation halts until it is collected.
                    if (currentSequence.powerUpAtEnd != null && sequenceCounter >= currentSequence.powerUpAvailableAfterXSequences && !powerUpSpawned) {                   
                        foreach (int index in currentSequence.powerUpAtEnd.GetComponent<PowerUp>().availableOnBeat) {
                            if (index == beatInSequence) {
                                targetGen.generateTargets = false;
                                targetGen.generatePowerUp(currentSequence.powerUpAtEnd);
                                powerUpSpawned = true;
                                break;
                            }
                        }
                    }
                    // Each visible power-up is active only on the beats it lists.
                    foreach(PowerUp p in visiblePowerUps) {
                        if(p != null) {
                            bool found = false;
                            foreach(int index in p.availableOnBeat) {
                                if(index == beatInSequence) {
                                    found = true;
                                    break;
                                }
                            }
                            if(!found) {
                                p.deactivate();
                            } else {
                                p.activate();
                            }
                        }
                    }
                    // Adds energyReductionPerBeat times difficultyFactor, truncated to int, once
                    // per beat.
                    GameSettings.addEnergy((int)(GameSettings.energyReductionPerBeat * GameSettings.difficultyFactor));
                    beatInSequence++;
                }

                
                if (General.millies >= nextMusicLoopStartsMS) {
                    // Same grid snapping as the beat, using the loop length.
                    nextMusicLoopStartsMS = General.millies + GameSettings.convertBeatToMS(measureDurationInBeats) - ((General.millies - milliesOffset) % GameSettings.convertBeatToMS(measureDurationInBeats));

                    // Must run before sequenceOver, which loads whatever sequenceIndex this sets.
                    if (currentSequence.insteadOfPowerUpJumpDirectlyToSequence != -1 && sequenceCounter == currentSequence.powerUpAvailableAfterXSequences) {
                        startNewSequence(currentSequence.insteadOfPowerUpJumpDirectlyToSequence);
                    }

                    sequenceOver();
                    // Tracks are started again at every loop boundary so the music stays in step
                    // with the beat grid.
                    if (currentSequence.musicTracks != null) {
                        foreach (AudioSource track in currentSequence.musicTracks) {
                            if (track != null) {
                                track.Play();
                            }
                        }
                    }
                }
                
            }
        }


        Color targetColor;
        if (colorStatus == 2) {
            targetColor = turretNewEnergyColor;
        } else if (colorStatus == 3) {
            targetColor = turretLaserColor;
        } else if (colorStatus == 4) {
            targetColor = turretPowerUpColor;
        } else {
            targetColor = turretDefaultColor;
        }
        // The tint eases toward the target, and once it arrives colorStatus returns to 0 so
        // flashes fade back. Laser sequences set 3 again every frame.
        currentColor = Color.Lerp(currentColor, targetColor, Time.deltaTime * 10);
        foreach (GameObject t in turretParts) {
            t.renderer.material.color = currentColor;
        }
        GameSettings.uiScore.color = new Color(currentColor.r, currentColor.g, currentColor.b, 1f);
        if (currentColor == targetColor) {
            colorStatus = 0;
        }
    }
    /// <summary>
    /// Stops the boss music and raises difficulty by 20%. It then restarts the grid 500 ms from now
    /// with the loop boundary exactly there, so sequenceOver loads the jump target at that moment.
    /// </summary>
    public void bossKilled() {
        bossDead = true;
        targetGen.generateTargets = true;
        foreach (AudioSource track in currentSequence.musicTracks) {
            if (track != null) {
                track.Stop();
            }
        }
        GameSettings.difficultyFactor *= 1.20f;
        milliesOffset = General.millies + 500;
        nextBeatStartsMS = milliesOffset + GameSettings.convertBeatToMS(1);
        nextMusicLoopStartsMS = milliesOffset;
        startNewSequence(currentSequence.insteadOfPowerUpJumpDirectlyToSequence);
        
    }
    /// <summary>
    /// Resets the loop counter and picks the level loaded at the next loop boundary. Each call also
    /// raises energyReductionPerBeat by 7%, truncated, for example 100 to 107. Index -42 ends the
    /// game instead.
    /// </summary>
    private void startNewSequence(int index) {
        sequenceCounter = 0;
        sequenceIndex = index;
        GameSettings.energyReductionPerBeat = (int) (GameSettings.energyReductionPerBeat * 1.07f);
        if(index == -42) {
            gameOver();
        }
    }

    /// <summary>
    /// Stops spinning and restores the saved parents; Update then eases the parts back to their
    /// assemble pose.
    /// </summary>
    public void assembleTurretParts() {
        int i = 0;
        foreach(GameObject t in turretParts) {
            if (t.name != "GUIFrame") {
                t.GetComponent<Rotation>().speed = 0;
                t.transform.parent = turretPartsParents[i];
            }            
            i++;
        }        
        disassembleTurret = false;
        assembleTurret = true;
        if (assembleSound != null) {
            assembleSound.Play();
        }
    }
    /// <summary>
    /// Unparents each part so its localPosition equals its world position, then sets a random spot
    /// on a circle of radius 3 in the Y–Z plane around menuContainer. Each part also gets a further
    /// Rotation with random axes.
    /// </summary>
    public void disassembleTurretParts() {
        foreach (GameObject t in turretParts) {
            if (t.name != "GUIFrame") {
                t.GetComponent<Rotation>().speed = 10;
                t.transform.parent = null;
            }
        }
        GameObject c = general.menuContainer;
        float radius = 3;
        int i = 0;
        foreach (GameObject t in turretParts) {                        
            float angle = Random.Range(0, Mathf.PI * 2);            
            turretDisassemblePositions[i] = (c.transform.position + new Vector3(0, Mathf.Sin(angle) * radius, Mathf.Cos(angle) * radius));            
            Rotation r = t.AddComponent<Rotation>();
            r.speed = 0;
            r.rotateXAxis = Random.Range(0,2) == 1;
            r.rotateYAxis = Random.Range(0,2) == 1;
            r.rotateZAxis = Random.Range(0,2) == 1;
            r.relativeToWorld = false;
            i++;
        }        
        assembleTurret = false;
        disassembleTurret = true;
        if (disassembleSound != null) {
            disassembleSound.Play();
        }
    }
    /// <summary>
    /// Freezes play and music, collapses targets toward the boss, clears every shot countdown and
    /// resets the boss if it was active. It then scatters the turret, records the score and shows
    /// the game-over menu.
    /// </summary>
    public void gameOver() {
        pauseGame();
        
        targetGen.generateTargets = false;
        targetGen.collapseAllTargets(boss.transform.position);
        HomingMissileShooter.disableLine();
        foreach (Shooting s in allShooters) {                
                s.indicateNextShot(0);                
        }
        if (currentSequence.isBoss && boss != null) {
            boss.resetGameSettings();
        }
        disassembleTurretParts();
        saveHighscore(GameSettings.score);
        general.setGameOverMenuVisible(true, GameSettings.score);
    }
    /// <summary>
    /// Creates the file if missing, then appends the score as one line.
    /// </summary>
    private void saveHighscore(int score) {
        if (!File.Exists(highScoreFile)) {
            StreamWriter sw = File.CreateText(highScoreFile);
            sw.Close();
        }
        StreamWriter swAppend = File.AppendText(highScoreFile);
        swAppend.WriteLine(string.Empty + score);
        swAppend.Close();
    }
    /// <summary>
    /// Returns the scores in file order, or an empty list when no file exists. int.Parse throws on
    /// a line that is not an integer.
    /// </summary>
    public ArrayList readHighscores() {
        ArrayList scores = new ArrayList();
        if (File.Exists(highScoreFile)) {
            StreamReader sr = File.OpenText(highScoreFile);
            string line = sr.ReadLine();
            while (line != null) {
                scores.Add(int.Parse(line));
                line = sr.ReadLine();
            }
            sr.Close();
        }
        return scores;
    }
    /// <summary>
    /// Stops the current music, clears targets and game settings, and loads startSequence directly
    /// instead of waiting for a loop boundary.
    /// </summary>
    public void newGame() {
        pauseGame();
        if (currentSequence != null) {
            if (currentSequence.isBoss && boss != null) {
                boss.resetGameSettings();
            }
            if (currentSequence.musicTracks != null) {
                foreach (AudioSource track in currentSequence.musicTracks) {
                    if (track != null) {
                        track.Stop();
                    }
                }
            }
        }
        targetGen.clearAllTargets();
        GameSettings.newGame();
        sequenceIndex = startSequence;
        laserToggleIndex = 0;
        laserOn = false;
        beatInSequence = 0;
        sequenceCounter = 0;
        colorStatus = 0;
        currentColor = turretDefaultColor;
        currentSequence = (Sequence)levelSequences[sequenceIndex];
		foreach (Shooting s in allShooters) {
			if (s.visible) {
                s.vanish();
            }
            // Counts 1-based slots to the shooter's first use. With white first at slot 1, this
            // gives a countdown of 2 beats.
            int beatIndicator = 1;
            s.indicateNextShot(0);
            foreach (Shooting ss in currentSequence.shooters) {
                if (ss == s) {
                    s.appear();
                    s.indicateNextShot((GameSettings.convertBeatToMS(beatIndicator) + s.soundOffsetBeforeShotMS)/1000f);
                    break;
                }
                beatIndicator++;
            }            
		}      
        assembleTurretParts();
        // The loop boundary is set to now, so the next Update runs sequenceOver and starts the
        // music, while the first beat comes one beat later.
        milliesOffset = General.millies;
        nextBeatStartsMS = milliesOffset + GameSettings.convertBeatToMS(1);
        nextMusicLoopStartsMS = milliesOffset;        
        gamePaused = false;         
        general.setGameOverMenuVisible(false, -1);
    }
    /// <summary>
    /// Pauses only the current sequence's tracks, and the gamePaused flag freezes the beat clock in
    /// Update.
    /// </summary>
    public void pauseGame() {
        gamePaused = true;
        if (currentSequence != null && currentSequence.musicTracks != null) {
            foreach (AudioSource track in currentSequence.musicTracks) {
                if (track != null) {
                    track.Pause();
                }
            }
        }
    }
    public void resumeGame() {
        gamePaused = false;
        if (currentSequence != null && currentSequence.musicTracks != null) {
            foreach (AudioSource track in currentSequence.musicTracks) {
                if (track != null) {
                    track.Play();
                }
            }
        }
    }
    /// <summary>
    /// Called at each loop boundary. It counts the loop, resets per-loop state and loads
    /// sequenceIndex.
    /// </summary>
    private void sequenceOver() {
        powerUpSpawned = false;
        sequenceCounter++;
        laserOn = false;
        laserToggleIndex = 0;
        beatInSequence = 0;
        Sequence oldSeq = currentSequence;
        currentSequence = (Sequence)levelSequences[sequenceIndex];
        // Shooters are reconfigured only when the sequence actually changed. Each one is cleared,
        // and only those used in the new list appear, with a countdown to their first slot.
        if(oldSeq != currentSequence) {
            if (currentSequence.isBoss) {
                bossDead = false;
            }
            foreach (Shooting s in allShooters) {
                int beatIndicator = 1;
                //make shooters invisible in new sequence (and only let them appear if set in sequence).        
                s.indicateNextShot(0);
                s.disableLine();
                if(currentSequence.shooters != null) {
                    foreach (Shooting ss in currentSequence.shooters) {
                        if (ss == s) {
                            if (!s.visible) {
                                s.appear();
                                s.enableLine();
                            }
                            s.indicateNextShot((GameSettings.convertBeatToMS(beatIndicator) + s.soundOffsetBeforeShotMS) / 1000f);
                            break;
                        }
                        beatIndicator++;
                    }
                }
            }
        }
        if(currentSequence.laserToggleTimes != null) {
            colorStatus = 3;
            if(!laserShooter.visible) {
                laserShooter.appear();
            } 
        }
        // Converts the spawn interval from beats to seconds, for example 4 beats of 500 ms giving
        // 2.0 s.
        targetGen.spawnFrequencyInS = GameSettings.convertBeatToMS(currentSequence.targetSpawnFrequencyInBeats) / 1000.0f;       
        laserShooter.stopLaser();
    }
    public void allWeaponsDisapper() {
        foreach (Shooting s in allShooters) {
            if (s.visible) {
                s.disappear();
            }
        }
    }
    /// <summary>
    /// Marking the power-up as spawned blocks a second spawn in this loop.
    /// </summary>
    public void addGeneratedPowerUp(PowerUp powerup) {
        visiblePowerUps.Add(powerup);
        powerUpSpawned = true;
        if (powerup.spawnSound != null) {
            powerup.spawnSound.Play();
        }
        ParticleSystem system = powerup.GetComponent<ParticleSystem>();
        if (system != null) {
            system.Play();
        }
    }
    /// <summary>
    /// Queues advanceToSequence for the next loop boundary, resumes target spawning after one spawn
    /// interval and extends the combo timer.
    /// </summary>
    public void powerUpCollected(PowerUp powerUp) {
        if (powerUp != null) {
            colorStatus = 4;
            sequenceCounter = 0;
            startNewSequence(powerUp.advanceToSequence);
            visiblePowerUps.Remove(powerUp);            
            targetGen.nextSpawn = Time.time + targetGen.spawnFrequencyInS;
            targetGen.generateTargets = true;
            GameSettings.comboOverAtTime = Time.time + GameSettings.comboTimeoutInS;
        }
    }
    /// <summary>
    /// Static entry point that triggers the energy-colored turret flash.
    /// </summary>
    public static void energyRefilled() {
        colorStatus = 2;
    }
}
