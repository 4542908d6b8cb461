/*
 * Tracks lives as child icons: Start clones the first child maxLife - 1 times, ReductLife animates
 * lost icons in order through indexNow, and CheckGameOver reports when none remain.
 */
using UnityEngine;

public class LifeController : MonoBehaviour
{
    private int indexNow = 0;
    public int maxLife = 2;
    void Start()
    {
        for (int i = 1; i < maxLife; i++)
        {
            Instantiate(transform.GetChild(0).gameObject, transform);
        }
    }

    public void ResetLife()
    {
        foreach (Transform child in transform)
        {
            child.GetComponent<Animator>().Play("BGLifeIdle", 0, 0);
        }
        indexNow = 0;
    }
    public void ReductLife(int numReduct)
    {
        for (int i = 0; i < numReduct; i++)
        {
            // Reductions past the last icon are ignored rather than indexing out of range.
            if (indexNow >= transform.childCount)
            {
                return;
            }
            transform.GetChild(indexNow).GetComponent<Animator>().Play("BGLifePlay", 0, 0);
            indexNow++;
        }
    }
    public bool CheckGameOver()
    {
        if (indexNow >= transform.childCount)
        {
            return true;
        }
        return false;
    }
}
