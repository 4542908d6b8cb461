/*
 * Sets Modules.xSpeed to 2, then back to 1 after timeXSpeed seconds, 10 by default.
 */
using UnityEngine;

public class XSpeedController : MonoBehaviour
{
    public float timeXSpeed = 10f;

    public void CallStart()
    {
        Modules.xSpeed = 2;
        Invoke("StopXSpeed", timeXSpeed);
    }
    void StopXSpeed()
    {
        Modules.xSpeed = 1;
    }
}
