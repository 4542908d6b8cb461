/*
 * Holds the scene's references and, on Awake, copies them into Modules' static fields, where other
 * scripts reach them. Awake also reads the saved avatar choice, which defaults to built-in avatar
 * 1 with no own picture. ShowRewardVideo records in Modules which reward a video is for, then asks
 * the scene's AdController to show one.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public List<Sprite> listAvatarChoose;
    public GameObject mineRankBar;
    public Sprite bgTop1;
    public Sprite bgTop2;
    public Sprite bgTop3;
    public Sprite bgTop4;
    public Sprite bgOther;
    public GameObject containAvatar;
    public GameObject barTimer;
    public GameObject boxShowVideo;

    public List<GameObject> listFriuts;
    public List<GameObject> listBooms;
    public List<IndexLevelFruits> listIndexFruits;
    public List<IndexLevelFruits> listIndexBooms;
    public List<LevelCocktail> listLevelCocktail;
    public List<LevelBadge> listLevelBadge;
    public GameObject barCocktail;
    public GameObject boxCocktail;
    public GameObject playWow;
    public GameObject barXSpeed;
    public GameObject interPopupBox;
    public GameObject boxFailed;
    public GameObject myBadge;

    void Awake()
    {
        Modules.listFriuts = listFriuts;
        Modules.listBooms = listBooms;
        Modules.listIndexFruits = listIndexFruits;
        Modules.listIndexBooms = listIndexBooms;
        Modules.listLevelCocktail = listLevelCocktail;
        Modules.listLevelBadge = listLevelBadge;
        Modules.barCocktail = barCocktail;
        Modules.boxCocktail = boxCocktail;
        Modules.playWow = playWow;
        Modules.barXSpeed = barXSpeed;
        Modules.interPopupBox = interPopupBox;
        Modules.boxFailed = boxFailed;
        Modules.myBadge = myBadge;
        // The default is 1 because built-in avatars are 1-based and 0 means the gallery choice.
        Modules.indexAvatar = PlayerPrefs.GetInt("IndexAvatar", 1);
        Modules.useMyAvatar = PlayerPrefs.GetInt("UseMyImage", 0);
    }

    // The buttons that ask for a rewarded video: 0 reborn, 1 coins, 2 x-speed.
    public void ShowRewardVideo(int type)
    {
        Modules.typeReward = type;
        FindObjectOfType<AdController>().showRewardVideo();
    }
}
