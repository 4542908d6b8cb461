using System.Collections.Generic;
using UnityEngine;

public class KnifeScript : MonoBehaviour
{
    // The weapons' sprites, by weapon number.
    public List<Sprite> listKnife;

    public void KnifeSpriteChange()
    {
        GetComponent<SpriteRenderer>().sprite = listKnife[PlayerPrefs.GetInt("KnifeSel", 0)];
    }
}
