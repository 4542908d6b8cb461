/*
 * Shows a random cocktail sprite from the list each time it is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RandomCocktail : MonoBehaviour
{
    public List<Sprite> listCocktail;
    public Image myImage;
    void OnEnable()
    {
        myImage.sprite = listCocktail[Random.Range(0, listCocktail.Count)];
    }

}
