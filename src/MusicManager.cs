/*
 * Plays a shuffled playlist in rounds, with each track played at most once per round. StartPlaying
 * clears the played flags, refills availableSongs with every track index and calls ShuffleMusic.
 * ShuffleMusic picks a remaining index, removes it, plays that track and starts WaitForNextTrack.
 * That coroutine waits for the track to stop, adds a quarter second and calls ShuffleMusic again.
 * An empty list starts a new round.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class MusicManager : MonoBehaviour
{
    [Header("Unity Setup")]
    public AudioMixerGroup music;
    public AudioSource[] tracks;
    /// <summary>
    /// Indexed by track position, so it needs at least as many entries as tracks.
    /// </summary>
    public bool[] tracksPlayed;
    public List<int> availableSongs = new List<int>();
    int currentTrack;
    int lastTrackPlayed = -1;

	private void Start()
	{
        StartPlaying();
	}

	public void StopMusic()
    {
        // Only the mixer volume drops to -80 dB; the playlist keeps advancing silently.
        music.audioMixer.SetFloat("MUSICVOLUME", -80f);
    }

    public void StartPlaying()
    {
        for (int i = 0; i < tracksPlayed.Length; i++)
        {
            tracksPlayed[i] = false;
        }

        availableSongs = new List<int>();
        for (int i = 0; i < tracks.Length; i++)
        {
            availableSongs.Add(i);
        }

        ShuffleMusic();
    }

    public void ShuffleMusic()
    {
        if(availableSongs.Count == 0)
        {
            StartPlaying();
        }
        
        else
        {
            // A value is drawn from the list, so randomIndex is a track number, not a list
            // position.
            int randomIndex = availableSongs[UnityEngine.Random.Range(0, availableSongs.Count)];

            if(availableSongs.Count == tracks.Length)
            {
                // On a full list, the track that ended the last round is redrawn so it does not
                // play twice in a row, unless it is the only track.
                if (randomIndex == lastTrackPlayed && tracks.Length > 1)
                {
                    ShuffleMusic();
                }

                else if(!tracksPlayed[randomIndex])
                {
                    // Set when this pick empties the list, for example the third pick of a
                    // three-track round, so the next round can avoid repeating it.
                    if(availableSongs.Count == 1)
                    {
                        lastTrackPlayed = randomIndex;
                    }

                    availableSongs.RemoveAll(item => item == randomIndex);
                    tracks[randomIndex].Play();
                    tracksPlayed[randomIndex] = true;
                    currentTrack = randomIndex;
                    StartCoroutine(WaitForNextTrack());
                }
            }

            else if(!tracksPlayed[randomIndex])
            {
                if (availableSongs.Count == 1)
                {
                    lastTrackPlayed = randomIndex;
                }

                availableSongs.RemoveAll(item => item == randomIndex);
                tracks[randomIndex].Play();
                tracksPlayed[randomIndex] = true;
                currentTrack = randomIndex;
                StartCoroutine(WaitForNextTrack());
            }

            else
            {
                StartPlaying();
            }
        }
    }

    IEnumerator WaitForNextTrack()
    {
        yield return new WaitUntil(() => tracks[currentTrack].isPlaying == false);
        yield return new WaitForSeconds(0.25f);
        ShuffleMusic();
    }
}
