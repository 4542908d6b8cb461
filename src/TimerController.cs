using UnityEngine;
using UnityEngine.UI;

public class TimerController : MonoBehaviour
{
    public float timeRound = 10f;
    float timeBegin;
    bool running = false;

    // Fills the round's timer bar again; it starts to run down after delay seconds.
    public void CallStart(float delay)
    {
        GetComponent<Image>().fillAmount = 1;
        timeBegin = Time.time + delay;
        running = true;
    }
    void Update()
    {
        if (running && Time.time >= timeBegin)
        {
            float fill = 1 - (Time.time - timeBegin) / timeRound;
            GetComponent<Image>().fillAmount = System.Math.Max(fill, 0);
            running = fill > 0;
        }
    }
}
