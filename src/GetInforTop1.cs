/*
 * Holds a Text and an Image for the leaderboard's top entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetInforTop1 : MonoBehaviour
{
    public Text nameTop;
    public Image avatarTop;
}
