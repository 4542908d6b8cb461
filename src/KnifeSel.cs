using UnityEngine;

public class KnifeSel : MonoBehaviour
{
    // Shown on the selected weapon's button.
    public GameObject selectedMark;

    // The button is named by its weapon number; weapon 0 is the player's from the start.
    public void Check()
    {
        bool unlocked = PlayerPrefs.GetInt("KnifeSel" + name, name == "0" ? 1 : 0) == 1;
        transform.GetChild(1).gameObject.SetActive(!unlocked);
        selectedMark.SetActive(PlayerPrefs.GetInt("KnifeSel", 0).ToString() == name);
    }
}
