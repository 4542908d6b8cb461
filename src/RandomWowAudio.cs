/*
 * Plays a random clip from listAudio through this object's AudioSource; the int Range excludes its
 * upper bound.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomWowAudio : MonoBehaviour
{
    public List<AudioClip> listAudio;

    public void CallPlay()
    {
        transform.GetComponent<AudioSource>().clip = listAudio[UnityEngine.Random.Range(0, listAudio.Count)];
        transform.GetComponent<AudioSource>().Play();
    }
}
