/*
 * Describes one looping level section for MusicLoop: the per-beat shooter list, tracks started at
 * each loop, the target pattern, power-up or direct-jump rules and the spawn interval. MusicLoop
 * reads these fields on every beat and at every loop boundary.
 */
using UnityEngine;
using System.Collections;

public class Sequence {
    public ArrayList shooters = new ArrayList();    
    public AudioSource[] musicTracks;
    public ArrayList targetSequence = new ArrayList();
    public int powerUpAvailableAfterXSequences;
    public GameObject powerUpAtEnd;
    /// <summary>
    /// -1 means no direct jump. Otherwise this is the levelSequences index loaded after
    /// powerUpAvailableAfterXSequences loops.
    /// </summary>
    public int insteadOfPowerUpJumpDirectlyToSequence;
    public int targetSpawnFrequencyInBeats = 5;
   
    /// <summary>
    /// Millisecond offsets within a loop. When non-empty, MusicLoop toggles the laser at these
    /// times and ignores shooters.
    /// </summary>
    public ArrayList laserToggleTimes;
    public bool isBoss = false;
    
    /// <summary>
    /// Wraps the single track in a one-element array, so a null track yields an array holding null.
    /// </summary>
    public Sequence(ArrayList shooters, AudioSource musicTrack, ArrayList targetSequence, int powerUpAvailableAfterXSequences, GameObject powerUpAtEnd, int insteadOfPowerUpJumpDirectlyToSequence, int targetSpawnFrequencyInBeats) {
        AudioSource[] a = { musicTrack };
        this.shooters = shooters;  
        this.musicTracks = a;
        this.targetSequence = targetSequence;
        this.powerUpAvailableAfterXSequences = powerUpAvailableAfterXSequences;
        this.powerUpAtEnd = powerUpAtEnd;
        this.insteadOfPowerUpJumpDirectlyToSequence = insteadOfPowerUpJumpDirectlyToSequence;
        this.targetSpawnFrequencyInBeats = targetSpawnFrequencyInBeats;
    }
    public Sequence(ArrayList shooters, AudioSource[] musicTrack, ArrayList targetSequence, int powerUpAvailableAfterXSequences, GameObject powerUpAtEnd, int insteadOfPowerUpJumpDirectlyToSequence, int targetSpawnFrequencyInBeats) {        
        this.shooters = shooters;
        this.musicTracks = musicTrack;
        this.targetSequence = targetSequence;
        this.powerUpAvailableAfterXSequences = powerUpAvailableAfterXSequences;
        this.powerUpAtEnd = powerUpAtEnd;
        this.insteadOfPowerUpJumpDirectlyToSequence = insteadOfPowerUpJumpDirectlyToSequence;
        this.targetSpawnFrequencyInBeats = targetSpawnFrequencyInBeats;
    }
}
