/*
 * Shows the player's avatar and rank from the server. CallReload resets the rank text, optionally
 * sets the avatar from the locally chosen index, then posts the score through Modules.PostScore;
 * only when that post succeeds does GetMyScore ask for this device's rank. The reply's first line
 * is split on semicolons, its fourth field read as rank and, when reloadIcon is set, its fifth as
 * avatar index, where zero means an uploaded picture that LoadMyAvatar fetches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MineRankController : MonoBehaviour
{
    public Image myAvatar = null;
    public Text myRank = null;
    bool reloadIcon = false;
    void Start()
    {
        CallReload(true);
    }
    public void CallReload(bool reloadAvatar = false)
    {
        // reloadIcon is kept so the later coroutine knows whether to touch the avatar.
        reloadIcon = reloadAvatar;
        myRank.text = "???";
        if (reloadIcon)
        {
            GameManager gameManager = FindObjectOfType<GameManager>();
            // Saved avatar indices are 1-based and default to 1, hence the minus one.
            myAvatar.sprite = gameManager.listAvatarChoose[PlayerPrefs.GetInt("IndexAvatar", 1) - 1];
        }
        StartCoroutine(Modules.PostScore(CallBack));
    }
    void CallBack(bool result)
    {
        if (result)
        {
            StartCoroutine(GetMyScore());
        }
    }
    IEnumerator GetMyScore()
    {
        string idDevice = SystemInfo.deviceUniqueIdentifier;

        WWWForm form = new WWWForm();
        form.AddField("idDevice", idDevice);

        WWW _resuilt = new WWW(Modules.linkGetMyScore, form);

        float runTime = 0;
        // Polls in steps of requestTime, at most maxTime / requestTime times (100 with 0.1 and
        // 10), before yielding the request itself.
        while (!_resuilt.isDone && runTime < Modules.maxTime)
        {
            runTime += Modules.requestTime;
            yield return new WaitForSeconds(Modules.requestTime);
        }
        yield return _resuilt;
        if (_resuilt.text != "null" && _resuilt.text != string.Empty)
        {
            string[] _listScore = _resuilt.text.TrimEnd('\n').Split('\n');
            string[] _scoreParam = _listScore[0].Split(';');
            GameManager gameManager = FindObjectOfType<GameManager>();


            int _rank = int.Parse(_scoreParam[3]);

            myRank.text = _rank.ToString();
            if (_rank > 99999)
            {
                myRank.text = "???";
            }
            if (reloadIcon)
            {
                int _indexAvatar = int.Parse(_scoreParam[4]);
                if (_indexAvatar > 0)
                {
                    myAvatar.sprite = gameManager.listAvatarChoose[_indexAvatar - 1];
                }
                else
                {
                    StartCoroutine(LoadMyAvatar(Modules.linkGetAvatar + idDevice + ".jpg"));
                }

            }
        }
        _resuilt.Dispose();

        yield break;
    }
    IEnumerator LoadMyAvatar(string url)
    {
        WWW www = new WWW(url);
        while (!www.isDone && string.IsNullOrEmpty(www.error))
            yield return new WaitForSeconds(Modules.requestTime);

        // Each read of www.texture makes a new texture, so it is read once.
        Texture2D texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
        if (string.IsNullOrEmpty(www.error) && url != "Null" && texture != null)
        {
            int _width = texture.width;
            int _height = texture.height;
            // The sprite rectangle starts at the bottom-left corner and is capped at 128 by 128; a
            // 256 by 200 image yields a 128 by 128 sprite.
            if (_width > 128)
            {
                _width = 128;
            }
            if (_height > 128)
            {
                _height = 128;
            }
            myAvatar.sprite = Sprite.Create(texture, new Rect(0, 0, _width, _height), new Vector2(0, 0));
        }

        www.Dispose();
    }
}
