/*
 * Holds the game's shared static state and helpers: scene objects and lists assigned elsewhere,
 * counters that pace cheer sounds and interstitial popups, video rewards, level-based unlocks of
 * fruits, cocktails and badges, and the score and avatar server requests. The level used
 * throughout is the saved "LevCount" preference. Unlock checks remember the previous group in
 * private statics, so a popup or animation fires only when the reached group changes, and the
 * first call only records it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class Modules : MonoBehaviour
{
    //-------------------------FBController-------------------------
    public static GameObject FBController = null;
    public static Sprite myFBAvatar = null;
    public static string myFBId = string.Empty;
    public static string myFBName = string.Empty;
    public static string myFBAvatarLink = string.Empty;

    /// <summary>
    /// Spawnable prefabs; entries of listIndexFruits and listIndexBooms tie a prefab index to its
    /// unlock level and an optional box to show.
    /// </summary>
    public static List<GameObject> listFriuts = null;
    public static List<GameObject> listBooms = null;
    public static List<IndexLevelFruits> listIndexFruits = null;
    public static List<IndexLevelFruits> listIndexBooms = null;

    public static GameObject barCocktail = null;
    public static GameObject boxCocktail = null;
    public static GameObject boxShowVideo = null;

    /// <summary>
    /// UpdateListCocktailNow treats the entry after the reached one as the next group, so entries
    /// are expected in ascending level order.
    /// </summary>
    public static List<LevelCocktail> listLevelCocktail;
    public static List<LevelBadge> listLevelBadge;
    public static List<Sprite> listCocktailNow;
    
    public static GameObject effectExlosion = null;


    public static int TotalFruit = 0;

    public static int useMyAvatar = 0;
    public static Texture2D imageAvatar = null;

    public static int indexAvatar = 1;
    public static int timeChangeBG = 1;
    public static int countTimeChangeBG = 0;


    //---------------Play Wow---------------
    public static GameObject playWow = null;
    public static int timePlayWow = 8;
    static int countPlayWow = 0;

    public static GameObject barXSpeed = null;
    public static int xSpeed = 1;

    public static GameObject interPopupBox = null;


    public static int countLevel = 1;
    public static int firstCoinReward = 50;
    public static int nextCoinReward = 30;

    public static int typeReward = 0;
    public static int timeReward = 0;

    public static int countTimeInterAd = 0;

    public static int timeInterAdShow = 3;

    public static int countTimeAdAllow = 0;
    public static int timeWatchAdAllow = 15;

    public static int countTimeRebornCoin = 0;

    public static float oldTime = 0;

    public static string knifeName = "0";

    public static GameObject boxFailed = null;
    public static int knifeCost;

    public static string keyRemoveAd = "RemoveAd";
    public static string keySpecial = "SpecialPack";


    /// <summary>
    /// Carried between UpdateListCocktailNow calls: last reached group, next cocktail sprite, bar
    /// fill ratio and whether the final group is reached.
    /// </summary>
    static int oldIndexFinal = 0;
    static Sprite cocktailNext;
    static float processCocktail = 0;
    static bool endProcess = false;

    public static GameObject myBadge = null;
    public static int oldIndexBadge = 0;
    static bool firstTime = true;
    static bool firstTimeBadge = true;
    /// <summary>
    /// Plays a random cheer every timePlayWow calls, so with 8 the 8th and 16th calls play it;
    /// passing true only zeroes the counter.
    /// </summary>
    public static void CheckPlayWow(bool reset)
    {
        if (reset)
        {
            countPlayWow = 0;
            return;
        }
        countPlayWow++;
        if (countPlayWow >= timePlayWow)
        {
            countPlayWow = 0;
            playWow.GetComponent<RandomWowAudio>().CallPlay();
        }

    }
    /// <summary>
    /// Reveals the speed bar once the saved level reaches 4.
    /// </summary>
    public static void CheckShowXSpeed()
    {
        if(barXSpeed.activeSelf)
        {
            return;
        }    
        int _levCount = PlayerPrefs.GetInt("LevCount");
        if (_levCount >= 4)
        {
            barXSpeed.SetActive(true);
        }

    }
    
    /// <summary>
    /// Opens the interstitial popup every timeInterAdShow calls, every third call with 3, and logs
    /// an event at most once per 60 seconds of Time.time, tracked in oldTime.
    /// </summary>
    public static void CheckShowInterAd()
    {
        countTimeInterAd++;
        if (countTimeInterAd >= timeInterAdShow)
        {
            interPopupBox.SetActive(true);
            countTimeInterAd = 0;
        }
        if (Time.time - oldTime > 60)
        {
            oldTime = Time.time;
            if (FBController != null)
                FBController.GetComponent<FacebookController>().LogAd_shown_interstitialEvent();
        }

    }
    public static void CheckShowVideoAd()
    {
    }
    /// <summary>
    /// Hides the failure box, shows the knife again and restarts the timer with 0.2.
    /// </summary>
    public static void RebornMe()
    {
        boxFailed.SetActive(false);
        FindObjectOfType<KnifeScript>().GetComponent<SpriteRenderer>().enabled = true;
        FindObjectOfType<GameManager>().barTimer.GetComponent<TimerController>().CallStart(0.2f);
        if (FBController != null)
            FBController.GetComponent<FacebookController>().LogOmc_shownEvent();
    }
    /// <summary>
    /// typeReward selects the reward: 0 revives and counts it, 1 adds 200 coins, refreshes the coin
    /// display and closes the video box, 2 starts the speed boost; other values do nothing.
    /// </summary>
    public static void RewardVideo()
    {
        int _coinAdd;
        if (typeReward == 0)
        {
            RebornMe();
            countTimeAdAllow++;

        }
        else if (typeReward == 1)
        {
            _coinAdd = 200;
            timeReward++;
            PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") + _coinAdd);
            FindObjectOfType<CoinScript>().cointest();
            FindObjectOfType<GameManager>().boxShowVideo.SetActive(false);
        }
        else if (typeReward == 2)
        {
            barXSpeed.GetComponent<XSpeedController>().CallStart();
        }

    }

    /// <summary>
    /// Opens the box of the first fruit entry and the first bomb entry whose unlock level equals
    /// the saved level exactly.
    /// </summary>
    public static void CheckShowNewFruits()
    {

        int _levCount = PlayerPrefs.GetInt("LevCount");
        for (int i = 0; i < listIndexFruits.Count; i++)
        {
            if (_levCount == listIndexFruits[i].level)
            {
                if (listIndexFruits[i].boxShow != null)
                {
                    listIndexFruits[i].boxShow.gameObject.SetActive(true);
                }
                break;
            }
        }
        for (int i = 0; i < listIndexBooms.Count; i++)
        {
            if (_levCount == listIndexBooms[i].level)
            {
                if (listIndexBooms[i].boxShow != null)
                {
                    listIndexBooms[i].boxShow.gameObject.SetActive(true);
                }
                break;
            }
        }
    }
    /// <summary>
    /// Collects every group at or below the saved level; _indexFinal ends as the last such group,
    /// or 0 when none qualify.
    /// </summary>
    public static void UpdateListCocktailNow()
    {
        listCocktailNow = new List<Sprite>();
        int _levCount = PlayerPrefs.GetInt("LevCount");

        int _indexFinal = 0;
        for (int i = 0; i < listLevelCocktail.Count; i++)
        {
            if (listLevelCocktail[i].level <= _levCount)
            {
                for (int j = 0; j < listLevelCocktail[i].listCocktail.Count; j++)
                {
                    listCocktailNow.Add(listLevelCocktail[i].listCocktail[j]);
                }
                _indexFinal = i;
            }
        }
        if (firstTime)
        {
            oldIndexFinal = _indexFinal;
            firstTime = false;
        }    
           
        // Reaching a new group shows its first cocktail in the popup box.
        if(_indexFinal != oldIndexFinal)
        {
            oldIndexFinal = _indexFinal;
            boxCocktail.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = listLevelCocktail[_indexFinal].listCocktail[0];
            boxCocktail.SetActive(true);
        }    

        cocktailNext = listLevelCocktail[_indexFinal].listCocktail[0];
        int _coctailNowLevel = listLevelCocktail[_indexFinal].level;
        int _coctailNextLevel = _coctailNowLevel;
        if (_indexFinal + 1 < listLevelCocktail.Count)
        {
            cocktailNext = listLevelCocktail[_indexFinal + 1].listCocktail[0];
            _coctailNextLevel = listLevelCocktail[_indexFinal + 1].level;
        }

        // With groups at levels 5 and 10 and saved level 7, the fill is (7 - 5) / (10 - 5) = 0.4.
        processCocktail = (float)(_levCount - _coctailNowLevel) / (_coctailNextLevel - _coctailNowLevel);
        if(_coctailNowLevel == _coctailNextLevel)
        {
            endProcess = true;
        }    

        if(barCocktail != null)
        {
            if(endProcess)
            {
                barCocktail.SetActive(false);
            }    
            else
            {
                barCocktail.transform.GetChild(0).GetComponent<Image>().sprite = cocktailNext;
                barCocktail.transform.GetChild(1).GetChild(0).GetComponent<Image>().fillAmount = processCocktail;
                barCocktail.SetActive(true);
            }     
        }    
    }
    /// <summary>
    /// Picks the last badge whose level is strictly below the saved level; the first call sets the
    /// badge image, later calls trigger the animation when that index changes.
    /// </summary>
    public static void CheckNewBadge()
    {
        int _levCount = PlayerPrefs.GetInt("LevCount");
        int _indexFinal = 0;
        for (int i = 0; i < listLevelBadge.Count; i++)
        {
            if (listLevelBadge[i].level < _levCount)
            {
                _indexFinal = i;
            }
        }
        
        if(firstTimeBadge)
        {
            oldIndexBadge = _indexFinal;
            myBadge.transform.GetChild(0).GetComponent<Image>().sprite = listLevelBadge[oldIndexBadge].badge;
            firstTimeBadge = false;
        }

        if (_indexFinal != oldIndexBadge)
        {
            oldIndexBadge = _indexFinal;
            myBadge.GetComponent<Animator>().SetTrigger("TriPlay");
        }

    }
    /// <summary>
    /// Falls back to the first badge; with badge levels 0, 10 and 20, level 10 returns the first
    /// and level 11 the second.
    /// </summary>
    public static Sprite GetBadgeForLevel(int level)
    {
        Sprite _imageResult = listLevelBadge[0].badge;
        int _indexFinal = 0;
        for (int i = 0; i < listLevelBadge.Count; i++)
        {
            if (listLevelBadge[i].level < level)
            {
                _indexFinal = i;
            }
        }
        _imageResult = listLevelBadge[_indexFinal].badge;
        return _imageResult;
    }


    /// <summary>
    /// Polling interval and wait limit, in seconds, for the server coroutines.
    /// </summary>
    public static float requestTime = 0.1f;
    public static float maxTime = 10f;
    //-------------------SERVER------------------------

    public static int maxScoreGet = 30;

    public static string linkGetMyScore = "http://203.0.113.10/Pelretra/ISlashFruits/GetMyScore.php";
    public static string linkGetScores = "http://203.0.113.10/Pelretra/ISlashFruits/GetScore.php";

    public static string linkPostScore = "http://203.0.113.10/Pelretra/ISlashFruits/PostScore.php";
    public static string linkPostAvatar = "http://203.0.113.10/Pelretra/ISlashFruits/UpAvatar.php";
    public static string linkGetAvatar = "http://203.0.113.10/Pelretra/ISlashFruits/avatars/";

    /// <summary>
    /// Sends device id, name, saved level as score, selected weapon and avatar index, 0 meaning a
    /// custom picture, then reports true only when the reply is exactly "Done".
    /// </summary>
    public static IEnumerator PostScore(Action<bool> CallBack)
    {
        string idDevice = SystemInfo.deviceUniqueIdentifier;
        print(idDevice);
        int indexAvatarNow = PlayerPrefs.GetInt("IndexAvatar", 1);
        if (PlayerPrefs.GetInt("UseMyImage", 0) == 1)
        {
            indexAvatarNow = 0;
        }
        WWWForm form = new WWWForm();
        form.AddField("idDevice", idDevice);
        form.AddField("name", PlayerPrefs.GetString("yourName", "NoName"));
        form.AddField("score", PlayerPrefs.GetInt("LevCount", 1));
        form.AddField("weapon", PlayerPrefs.GetInt("KnifeSel", 0));
        form.AddField("indexAvatar", indexAvatarNow);

        WWW _resuilt = new WWW(linkPostScore, form);
        float runTime = 0;
        while (!_resuilt.isDone && runTime < maxTime)
        {
            runTime += requestTime;
            yield return new WaitForSeconds(requestTime);
        }
        yield return _resuilt;

        bool statusPost = false;
        if (_resuilt.text == "Done")
        {
            statusPost = true;
        }
        else
        {
            statusPost = false;
        }
        _resuilt.Dispose();
        CallBack(statusPost);

    }
    /// <summary>
    /// Uploads the texture as JPEG named after the device id, polling until the request finishes.
    /// </summary>
    public static IEnumerator UpAvatar(Texture2D tex)
    {
        string idDevice = SystemInfo.deviceUniqueIdentifier;
        Byte[] bytes = tex.EncodeToJPG();

        WWWForm form = new WWWForm();
        form.AddBinaryData("fileUpload", bytes, idDevice + ".jpg");
        WWW www = new WWW(linkPostAvatar, form);
        while (!www.isDone)
        {
            yield return new WaitForSeconds(requestTime);
        }
        if (www.text == "Done")
        {
        }
        www.Dispose();

    }
    /// <summary>
    /// Compares the local month and day with a fixed window near the end of the year.
    /// </summary>
    public static bool CheckChristmas()
    {
        bool christmasToday = false;

        DateTime _today = DateTime.Now;
        if (_today.Month == 12 && _today.Day >= 22 && _today.Day <= 27)
            christmasToday = true;
        return christmasToday;
    }
}

/// <summary>
/// Pairs an unlock level with its cocktail sprites.
/// </summary>
[Serializable]
public class LevelCocktail
{
    public int level;
    public List<Sprite> listCocktail;
    public LevelCocktail(int levelInput, List<Sprite> cocktailInput)
    {
        level = levelInput;
        listCocktail = cocktailInput;
    }

}
[Serializable]
public class LevelBadge
{
    public int level;
    public Sprite badge;
    public LevelBadge(int levelInput, Sprite badgeInput)
    {
        level = levelInput;
        badge = badgeInput;
    }

}
/// <summary>
/// Copies the pixels into a new texture of the given format without mipmaps, leaving the original
/// unchanged.
/// </summary>
public static class TextureHelperClass
{
    public static Texture2D ChangeFormat(this Texture2D oldTexture, TextureFormat newFormat)
    {
        Texture2D newTexture = new Texture2D(oldTexture.width, oldTexture.height, newFormat, false);
        newTexture.SetPixels(oldTexture.GetPixels());
        newTexture.Apply();
        return newTexture;
    }

}
