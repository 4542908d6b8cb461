/*
 * Shows the saved Coins count, 0 if unset, in this object's Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinScript : MonoBehaviour
{
    public void cointest()
    {
        GetComponent<Text>().text = PlayerPrefs.GetInt("Coins").ToString();
    }
}
