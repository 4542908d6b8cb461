/*
 * Plays a random clip from one of three lists on this object's AudioSource, one method per list;
 * each call replaces the clip, restarting playback.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayListAudio : MonoBehaviour
{
    public List<AudioClip> audioCreate;
    public List<AudioClip> audioGoes;
    public List<AudioClip> audioDone;

    public void PlayAudioCreate()
    {

        // The integer Random.Range excludes its upper bound, so every list index can be picked.
        transform.GetComponent<AudioSource>().clip = audioCreate[UnityEngine.Random.Range(0, audioCreate.Count)];
        transform.GetComponent<AudioSource>().Play();
    }
    public void PlayAudioGoes()
    {
        transform.GetComponent<AudioSource>().clip = audioGoes[UnityEngine.Random.Range(0, audioGoes.Count)];
        transform.GetComponent<AudioSource>().Play();
    }
    public void PlayAudioDone()
    {
        transform.GetComponent<AudioSource>().clip = audioDone[UnityEngine.Random.Range(0, audioDone.Count)];
        transform.GetComponent<AudioSource>().Play();
    }
}
