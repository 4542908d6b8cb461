/*
 * Shows an online leaderboard split into four score brackets, plus the local player's own rank
 * row, and lets the player edit their name and avatar. CallStart must run first: it finds the
 * GameManager, resets the panel from PlayerPrefs and posts the score. Only when that post reports
 * success does CallBack start one request for the player's own rank and one request per bracket,
 * all running at the same time. Each bracket coroutine rebuilds its list from a template row and
 * starts avatar downloads that fill rows later. The bracket coroutines share topBracket to decide
 * which one fills the avatarTop panel, and saving an edit writes PlayerPrefs and calls CallStart
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeadBoard : MonoBehaviour
{
	/// <summary>
	/// Shown from CallStart until a bracket reply with rows arrives; GetScoreA, B and C hide it
	/// before building their rows, GetScoreD after.
	/// </summary>
	public GameObject loadingCicle;
	/// <summary>
	/// Stays hidden until at least one bracket returns rows, so an empty board never appears.
	/// </summary>
	public GameObject listScoreParent;
	/// <summary>
	/// In each bracket list, child 1 is the template that becomes the first row, and clones from
	/// child 2 on are the other rows. The Get coroutines never touch child 0 and depend on this
	/// layout.
	/// </summary>
	public GameObject listScoreA;
	public GameObject listScoreB;
	public GameObject listScoreC;
	public GameObject listScoreD;
	/// <summary>
	/// The save and exit buttons are visible only while editing is true; ButtonEditClick shows
	/// them, and ButtonExitClick or CallStart hides them.
	/// </summary>
	public GameObject butSave;
	public GameObject butExit;
	/// <summary>
	/// While editing, this field replaces the myName label, starting with the current name.
	/// </summary>
	public InputField myInput;
	//my infor
	public Text myIndex;
	/// <summary>
	/// Starts as the saved name and is replaced by the server's name once GetMyScore succeeds.
	/// </summary>
	public Text myName;
	public Text myScore;
	public Image myBadge;
	public Image myAvatar;
	/// <summary>
	/// Its Image gets the rank background; child 1 is shown only for rank 1 and child 2 only for
	/// ranks past 4, the same scheme as the bracket rows.
	/// </summary>
	public GameObject containMyAvatar;

	/// <summary>
	/// GetWeaponFollowName looks up its direct children by name, and each match's first child
	/// carries the weapon Image.
	/// </summary>
	public GameObject containWeapon;

	/// <summary>
	/// Its GetInforTop1 component shows the name and picture of the first row of the highest
	/// bracket that has rows.
	/// </summary>
	public GameObject avatarTop;

	/// <summary>
	/// There is one slot per row of bracket A, filled in order; a slot holds a downloaded picture,
	/// or null for rows with a built-in avatar or a download still pending. Each bracket list is
	/// replaced when its reply has rows.
	/// </summary>
	private List<Texture2D> listAvatarPlayerA = new List<Texture2D>();
	private List<Texture2D> listAvatarPlayerB = new List<Texture2D>();
	private List<Texture2D> listAvatarPlayerC = new List<Texture2D>();
	private List<Texture2D> listAvatarPlayerD = new List<Texture2D>();

	/// <summary>
	/// Assigned in CallStart; every other method reads it, so CallStart has to run before them.
	/// </summary>
	GameManager gm;
	/// <summary>
	/// The highest bracket (1 for A to 4 for D) that has shown rows since CallStart; its first row is the top player.
	/// </summary>
	int topBracket;
	/// <summary>
	/// Guards the three buttons so that edit only enters, and save or exit only leave, edit mode.
	/// </summary>
	bool editing;
	/// <summary>
	/// A panel listing the selectable avatars, shown while editing.
	/// </summary>
	public GameObject selectAvatar;
	// Use this for initialization
	public void CallStart ()
	{
		// Resets every part of the panel to the locally saved state, so old server data from an
		// earlier load does not stay visible while new requests run.
		butSave.SetActive(false);
		butExit.SetActive(false);
		myInput.gameObject.SetActive(false);
		myName.gameObject.SetActive(true);
		// Shown as "?" until GetMyScore returns a rank.
		myIndex.text = "?";
		myName.text = PlayerPrefs.GetString("yourName", "NoName");
		myScore.text = PlayerPrefs.GetInt("LevCount",1).ToString();
		myBadge.sprite = Modules.listLevelBadge[Modules.oldIndexBadge].badge;
		gm = FindObjectOfType<GameManager>();
		// The saved avatar index is 1-based: the default 1 selects listAvatarChoose[0].
		myAvatar.sprite =gm.listAvatarChoose[PlayerPrefs.GetInt("IndexAvatar", 1)-1];
		gm.mineRankBar.GetComponent<MineRankController>().myAvatar.sprite = myAvatar.sprite;
		gm.mineRankBar.GetComponent<MineRankController>().myRank.text = "???";
		loadingCicle.SetActive(true);
		listScoreParent.SetActive(false);
		editing = false;
		// int.MaxValue lets the first bracket with rows pass its topBracket test, whichever
		// bracket that is.
		topBracket = int.MaxValue;
		selectAvatar.SetActive(false);
		// The picture is uploaded only when the flag is set and an image exists. The upload runs
		// alongside PostScore, and nothing here orders the two.
		if (PlayerPrefs.GetInt("UseMyImage", 0) == 1 && Modules.imageAvatar != null) {
			StartCoroutine (Modules.UpAvatar(Modules.imageAvatar));
		}
		// The score lists are requested only from CallBack, after the post finishes.
		StartCoroutine(Modules.PostScore(CallBack));
	}
	void CallBack(bool result)
	{
		// On a failed post nothing is requested, so the loading circle stays and the list stays
		// hidden.
		if (result) {
			// All five requests run at once and may finish in any order. Only the highest bracket
			// with rows writes avatarTop, so the board's first player is the top player.
			StartCoroutine(GetMyScore());
			StartCoroutine(GetScoreD());
			StartCoroutine(GetScoreC());
			StartCoroutine(GetScoreB());
			StartCoroutine(GetScoreA());
		}
	}
	Sprite GetWeaponFollowName(string nameWeapon)
	{
		// Searches only direct children, in order, and takes the first whose name matches exactly.
		// With no match the result is null, which clears the row's weapon Image.
		Sprite sReturn = null;
		foreach (Transform child in containWeapon.transform) {
			if (child.name == nameWeapon) {
				sReturn = child.GetChild(0).GetComponent<Image> ().sprite;
				break;
			}
		}
		return sReturn;
	}
	IEnumerator GetScoreA()
	{
		// Bracket A sends only a lower bound of 1000; the other brackets also send an upper bound.
		WWWForm form = new WWWForm ();
		form.AddField ("limit", Modules.maxScoreGet);
		form.AddField ("minScore", 1000);
		WWW _resuilt = new WWW(Modules.linkGetScores, form);
		// runTime adds one requestTime for each wait. For example, with requestTime 0.5 and
		// maxTime 5, polling stops after at most 10 waits.
		float runTime = 0;
		while (!_resuilt.isDone && runTime < Modules.maxTime) {
			runTime += Modules.requestTime;
			yield return new WaitForSeconds(Modules.requestTime);
		}
		// Yielding the WWW object resumes only once the request has finished, so the text below is
		// read from a completed request even if the polling loop gave up first.
		yield return _resuilt;
		// The template is hidden first, so an empty or "null" reply shows no row from it. Clones
		// from an earlier load are removed only inside the branch below.
		listScoreA.transform.GetChild(1).gameObject.SetActive(false);
		if (_resuilt.text != "null" && _resuilt.text != string.Empty) {
			listAvatarPlayerA = new List<Texture2D>();
			listScoreParent.SetActive(true);
			loadingCicle.SetActive(false);
			// topBracket is never below 1, so bracket A counts as the top whenever it has rows.
			bool isTop = topBracket >= 1;
			topBracket = 1;
			// TrimEnd removes the final newline so the split gives no empty last line; for
			// example, "x\ny\n" gives two rows.
			string[] listScore = _resuilt.text.TrimEnd('\n').Split ('\n');
			//Lấy danh sách dòng chơi
			for (int i = 2; i < listScoreA.transform.childCount; i++) {
				// Removes the clones from the previous load. Destroy takes effect at the end of
				// the frame, so childCount and the child indices stay fixed while this loop runs.
				Destroy (listScoreA.transform.GetChild (i).gameObject);
			}
			// Reactivated because it was hidden above.
			listScoreA.transform.GetChild (1).gameObject.SetActive (true);
			for (int i = 0; i < listScore.Length; i++) {
				// Row 0 reuses the template, and each later row is a copy placed as the last
				// child. For example, three lines give the template plus two clones, ranked 1, 2
				// and 3.
				GameObject go = listScoreA.transform.GetChild (1).gameObject;
				if (i > 0) {
					go = Instantiate (listScoreA.transform.GetChild (1).gameObject, listScoreA.transform);
				}
				Transform avatar = go.transform.Find ("Avatar");
				Transform index = avatar.Find ("BGIndex");
				Transform name = go.transform.Find ("Name");
				Transform score = go.transform.Find ("Score");
				Transform icoBadge = go.transform.Find ("Badge");
				Transform weapon = go.transform.Find ("Weapon");
				
				// Field 1 is the name, 2 the score, 3 the weapon name and 4 the avatar index, and
				// field 5 names the picture file; field 0 is not read here.
				string[] info = listScore [i].Split (';');
				//set BG
				int index1 = i + 1;
				// Ranks 1 to 4 get their own background, and ranks 5 and up share bgOther. Avatar
				// child 1 shows only on rank 1, and child 2 only on ranks 5 and up.
				if (index1 == 1) {
					avatar.GetComponent<Image> ().sprite = gm.bgTop1;
					avatar.GetChild (1).gameObject.SetActive (true);
					avatar.GetChild (2).gameObject.SetActive (false);
				} else if (index1 == 2) {
					avatar.GetComponent<Image> ().sprite = gm.bgTop2;
					avatar.GetChild (1).gameObject.SetActive (false);
					avatar.GetChild (2).gameObject.SetActive (false);
				} else if (index1 == 3) {
					avatar.GetComponent<Image> ().sprite = gm.bgTop3;
					avatar.GetChild (1).gameObject.SetActive (false);
					avatar.GetChild (2).gameObject.SetActive (false);
				} else if (index1 == 4) {
					avatar.GetComponent<Image> ().sprite = gm.bgTop4;
					avatar.GetChild (1).gameObject.SetActive (false);
					avatar.GetChild (2).gameObject.SetActive (false);
				} else {
					avatar.GetComponent<Image> ().sprite = gm.bgOther;
					avatar.GetChild (1).gameObject.SetActive (false);
					avatar.GetChild (2).gameObject.SetActive (true);
				}
				//End BG
				//index at 0
				index.GetChild (0).GetComponent<Text> ().text = index1.ToString ();
				// The rank is the row's place within this bracket, so every bracket starts again
				// at 1.
				name.GetComponent<Text> ().text = info [1];
				// Only the first row of the bracket that currently counts as top writes the name
				// to avatarTop.
				if (i == 0 && isTop) {
					avatarTop.GetComponent<GetInforTop1> ().nameTop.text = info [1];
				}
				score.GetComponent<Text> ().text = info [2];
				// The score is parsed as an int for the badge; a non-numeric score throws, which
				// ends this coroutine and leaves the remaining rows unfilled.
				icoBadge.GetComponent<Image> ().sprite = Modules.GetBadgeForLevel (int.Parse (info [2]));
				//Weapon
				weapon.GetComponent<Image>().sprite = GetWeaponFollowName(info[3]);
				//For Avatar
				int indexAvatar = int.Parse (info [4]);
				// The null placeholder keeps the list index equal to the row index i, so
				// LoadAvatarPlayerA can write slot i when its download finishes.
				listAvatarPlayerA.Add (null);
				// A positive index picks the built-in avatar at that index minus one. Zero or less
				// downloads a picture named by field 5 into the row's inner Image.
				if (indexAvatar > 0) {
					avatar.GetChild (0).GetChild (0).GetComponent<Image> ().sprite = gm.listAvatarChoose [indexAvatar - 1];
					if (i == 0 && isTop) {
						avatarTop.GetComponent<GetInforTop1> ().avatarTop.sprite = gm.listAvatarChoose [indexAvatar - 1];
					}
				} else {
					StartCoroutine (LoadAvatarPlayerA (Modules.linkGetAvatar + info [5] + ".jpg", i, avatar.GetChild (0).GetChild (0).GetComponent<Image> ()));
				}
			}
		}
	}
	IEnumerator GetScoreB()
	{
		// Works like GetScoreA with bounds 500 to 1000; only the bounds, the target list and the
		// topBracket level differ.
		WWWForm form = new WWWForm();
		form.AddField("limit", Modules.maxScoreGet);
		form.AddField("minScore", 500);
		form.AddField("maxScore", 1000);
		WWW _resuilt = new WWW(Modules.linkGetScores, form);
		float runTime = 0;
		while (!_resuilt.isDone && runTime < Modules.maxTime)
		{
			runTime += Modules.requestTime;
			yield return new WaitForSeconds(Modules.requestTime);
		}
		yield return _resuilt;
		listScoreB.transform.GetChild(1).gameObject.SetActive(false);
		if (_resuilt.text != "null" && _resuilt.text != string.Empty)
		{
			listAvatarPlayerB = new List<Texture2D>();
			listScoreParent.SetActive(true);
			loadingCicle.SetActive(false);
			// The bracket is top only if no higher bracket has claimed topBracket. If A finished
			// first (topBracket 1), 1 >= 2 fails. If B finishes first, it sets 2 and writes
			// avatarTop, then A takes over and writes it again.
			bool isTop = topBracket >= 2;
			if (isTop)
			{
				topBracket = 2;
			}
			string[] listScore = _resuilt.text.TrimEnd('\n').Split('\n');
			//Lấy danh sách dòng chơi
			for (int i = 2; i < listScoreB.transform.childCount; i++)
			{
				Destroy(listScoreB.transform.GetChild(i).gameObject);
			}
			listScoreB.transform.GetChild(1).gameObject.SetActive(true);
			for (int i = 0; i < listScore.Length; i++)
			{
				GameObject go = listScoreB.transform.GetChild(1).gameObject;
				if (i > 0)
				{
					go = Instantiate(listScoreB.transform.GetChild(1).gameObject, listScoreB.transform);
				}
				Transform avatar = go.transform.Find("Avatar");
				Transform index = avatar.Find("BGIndex");
				Transform name = go.transform.Find("Name");
				Transform score = go.transform.Find("Score");
				Transform icoBadge = go.transform.Find("Badge");
				Transform weapon = go.transform.Find("Weapon");

				string[] info = listScore[i].Split(';');
				//set BG
				int index1 = i + 1;
				if (index1 == 1)
				{
					avatar.GetComponent<Image>().sprite = gm.bgTop1;
					avatar.GetChild(1).gameObject.SetActive(true);
					avatar.GetChild(2).gameObject.SetActive(false);
				}
				else if (index1 == 2)
				{
					avatar.GetComponent<Image>().sprite = gm.bgTop2;
					avatar.GetChild(1).gameObject.SetActive(false);
					avatar.GetChild(2).gameObject.SetActive(false);
				}
				else if (index1 == 3)
				{
					avatar.GetComponent<Image>().sprite = gm.bgTop3;
					avatar.GetChild(1).gameObject.SetActive(false);
					avatar.GetChild(2).gameObject.SetActive(false);
				}
				else if (index1 == 4)
				{
					avatar.GetComponent<Image>().sprite = gm.bgTop4;
					avatar.GetChild(1).gameObject.SetActive(false);
					avatar.GetChild(2).gameObject.SetActive(false);
				}
				else
				{
					avatar.GetComponent<Image>().sprite = gm.bgOther;
					avatar.GetChild(1).gameObject.SetActive(false);
					avatar.GetChild(2).gameObject.SetActive(true);
				}
				//End BG
				//index at 0
				index.GetChild(0).GetComponent<Text>().text = index1.ToString();
				name.GetComponent<Text>().text = info[1];
				if (i == 0 && isTop)
				{
					avatarTop.GetComponent<GetInforTop1>().nameTop.text = info[1];
				}
				score.GetComponent<Text>().text = info[2];
				icoBadge.GetComponent<Image>().sprite = Modules.GetBadgeForLevel(int.Parse(info[2]));
				//Weapon
				weapon.GetComponent<Image>().sprite = GetWeaponFollowName(info[3]);
				//For Avatar
				int indexAvatar = int.Parse(info[4]);
				listAvatarPlayerB.Add(null);
				if (indexAvatar > 0)
				{
					avatar.GetChild(0).GetChild(0).GetComponent<Image>().sprite = gm.listAvatarChoose[indexAvatar - 1];
					if (i == 0 && isTop)
					{
						avatarTop.GetComponent<GetInforTop1>().avatarTop.sprite = gm.listAvatarChoose[indexAvatar - 1];
					}
				}
				else
				{
					StartCoroutine(LoadAvatarPlayerB(Modules.linkGetAvatar + info[5] + ".jpg", i, avatar.GetChild(0).GetChild(0).GetComponent<Image>()));
				}
			}
		}
	}
	IEnumerator GetScoreC()
	{
		WWWForm form = new WWWForm();
		form.AddField("limit", Modules.maxScoreGet);
		form.AddField("minScore", 100);
		form.AddField("maxScore", 500);
		WWW _resuilt = new WWW(Modules.linkGetScores, form);
		float runTime = 0;
		while (!_resuilt.isDone && runTime < Modules.maxTime)
		{
			runTime += Modules.requestTime;
			yield return new WaitForSeconds(Modules.requestTime);
		}
		yield return _resuilt;
		listScoreC.transform.GetChild(1).gameObject.SetActive(false);
		if (_resuilt.text != "null" && _resuilt.text != string.Empty)
		{
			listAvatarPlayerC = new List<Texture2D>();
			listScoreParent.SetActive(true);
			loadingCicle.SetActive(false);
			// With bounds 100 to 500, this passes only while neither A nor B has shown rows; for
			// example, after B sets 2, the test 2 >= 3 fails.
			bool isTop = topBracket >= 3;
			if (isTop)
			{
				topBracket = 3;
			}
			string[] listScore = _resuilt.text.TrimEnd('\n').Split('\n');
			//Lấy danh sách dòng chơi
			for (int i = 2; i < listScoreC.transform.childCount; i++)
			{
				Destroy(listScoreC.transform.GetChild(i).gameObject);
			}
			listScoreC.transform.GetChild(1).gameObject.SetActive(true);
			for (int i = 0; i < listScore.Length; i++)
			{
				GameObject go = listScoreC.transform.GetChild(1).gameObject;
				if (i > 0)
				{
					go = Instantiate(listScoreC.transform.GetChild(1).gameObject, listScoreC.transform);
				}
				Transform avatar = go.transform.Find("Avatar");
				Transform index = avatar.Find("BGIndex");
				Transform name = go.transform.Find("Name");
				Transform score = go.transform.Find("Score");
				Transform icoBadge = go.transform.Find("Badge");
				Transform weapon = go.transform.Find("Weapon");

				string[] info = listScore[i].Split(';');
				//set BG
				int index1 = i + 1;
				if (index1 == 1)
				{
					avatar.GetComponent<Image>().sprite = gm.bgTop1;
					avatar.GetChild(1).gameObject.SetActive(true);
					avatar.GetChild(2).gameObject.SetActive(false);
				}
				else if (index1 == 2)
				{
					avatar.GetComponent<Image>().sprite = gm.bgTop2;
					avatar.GetChild(1).gameObject.SetActive(false);
					avatar.GetChild(2).gameObject.SetActive(false);
				}
				else if (index1 == 3)
				{
					avatar.GetComponent<Image>().sprite = gm.bgTop3;
					avatar.GetChild(1).gameObject.SetActive(false);
					avatar.GetChild(2).gameObject.SetActive(false);
				}
				else if (index1 == 4)
				{
					avatar.GetComponent<Image>().sprite = gm.bgTop4;
					avatar.GetChild(1).gameObject.SetActive(false);
					avatar.GetChild(2).gameObject.SetActive(false);
				}
				else
				{
					avatar.GetComponent<Image>().sprite = gm.bgOther;
					avatar.GetChild(1).gameObject.SetActive(false);
					avatar.GetChild(2).gameObject.SetActive(true);
				}
				//End BG
				//index at 0
				index.GetChild(0).GetComponent<Text>().text = index1.ToString();
				name.GetComponent<Text>().text = info[1];
				if (i == 0 && isTop)
				{
					avatarTop.GetComponent<GetInforTop1>().nameTop.text = info[1];
				}
				score.GetComponent<Text>().text = info[2];
				icoBadge.GetComponent<Image>().sprite = Modules.GetBadgeForLevel(int.Parse(info[2]));
				//Weapon
				weapon.GetComponent<Image>().sprite = GetWeaponFollowName(info[3]);
				//For Avatar
				int indexAvatar = int.Parse(info[4]);
				listAvatarPlayerC.Add(null);
				if (indexAvatar > 0)
				{
					avatar.GetChild(0).GetChild(0).GetComponent<Image>().sprite = gm.listAvatarChoose[indexAvatar - 1];
					if (i == 0 && isTop)
					{
						avatarTop.GetComponent<GetInforTop1>().avatarTop.sprite = gm.listAvatarChoose[indexAvatar - 1];
					}
				}
				else
				{
					StartCoroutine(LoadAvatarPlayerC(Modules.linkGetAvatar + info[5] + ".jpg", i, avatar.GetChild(0).GetChild(0).GetComponent<Image>()));
				}
			}
		}
	}
	IEnumerator GetScoreD()
	{
		WWWForm form = new WWWForm();
		form.AddField("limit", Modules.maxScoreGet);
		// Bracket D sends bounds 0 to 100, the lowest range requested.
		form.AddField("minScore", 0);
		form.AddField("maxScore", 100);
		WWW _resuilt = new WWW(Modules.linkGetScores, form);
		float runTime = 0;
		while (!_resuilt.isDone && runTime < Modules.maxTime)
		{
			runTime += Modules.requestTime;
			yield return new WaitForSeconds(Modules.requestTime);
		}
		yield return _resuilt;
		listScoreD.transform.GetChild(1).gameObject.SetActive(false);
		if (_resuilt.text != "null" && _resuilt.text != string.Empty)
		{
			listAvatarPlayerD = new List<Texture2D>();
			listScoreParent.SetActive(true);
			// topBracket 4 is kept only if no higher bracket ever shows rows, since 4 fails no
			// test and any of A, B or C replaces it.
			bool isTop = topBracket >= 4;
			if (isTop)
			{
				topBracket = 4;
			}
			string[] listScore = _resuilt.text.TrimEnd('\n').Split('\n');
			//Lấy danh sách dòng chơi
			for (int i = 2; i < listScoreD.transform.childCount; i++)
			{
				Destroy(listScoreD.transform.GetChild(i).gameObject);
			}
			listScoreD.transform.GetChild(1).gameObject.SetActive(true);
			for (int i = 0; i < listScore.Length; i++)
			{
				GameObject go = listScoreD.transform.GetChild(1).gameObject;
				if (i > 0)
				{
					go = Instantiate(listScoreD.transform.GetChild(1).gameObject, listScoreD.transform);
				}
				Transform avatar = go.transform.Find("Avatar");
				Transform index = avatar.Find("BGIndex");
				Transform name = go.transform.Find("Name");
				Transform score = go.transform.Find("Score");
				Transform icoBadge = go.transform.Find("Badge");
				Transform weapon = go.transform.Find("Weapon");

				string[] info = listScore[i].Split(';');
				//set BG
				int index1 = i + 1;
				if (index1 == 1)
				{
					avatar.GetComponent<Image>().sprite = gm.bgTop1;
					avatar.GetChild(1).gameObject.SetActive(true);
					avatar.GetChild(2).gameObject.SetActive(false);
				}
				else if (index1 == 2)
				{
					avatar.GetComponent<Image>().sprite = gm.bgTop2;
					avatar.GetChild(1).gameObject.SetActive(false);
					avatar.GetChild(2).gameObject.SetActive(false);
				}
				else if (index1 == 3)
				{
					avatar.GetComponent<Image>().sprite = gm.bgTop3;
					avatar.GetChild(1).gameObject.SetActive(false);
					avatar.GetChild(2).gameObject.SetActive(false);
				}
				else if (index1 == 4)
				{
					avatar.GetComponent<Image>().sprite = gm.bgTop4;
					avatar.GetChild(1).gameObject.SetActive(false);
					avatar.GetChild(2).gameObject.SetActive(false);
				}
				else
				{
					avatar.GetComponent<Image>().sprite = gm.bgOther;
					avatar.GetChild(1).gameObject.SetActive(false);
					avatar.GetChild(2).gameObject.SetActive(true);
				}
				//End BG
				//index at 0
				index.GetChild(0).GetComponent<Text>().text = index1.ToString();
				name.GetComponent<Text>().text = info[1];
				if (i == 0 && isTop)
				{
					avatarTop.GetComponent<GetInforTop1>().nameTop.text = info[1];
				}
				score.GetComponent<Text>().text = info[2];
				icoBadge.GetComponent<Image>().sprite = Modules.GetBadgeForLevel(int.Parse(info[2]));
				//Weapon
				weapon.GetComponent<Image>().sprite = GetWeaponFollowName(info[3]);
				//For Avatar
				int indexAvatar = int.Parse(info[4]);
				listAvatarPlayerD.Add(null);
				if (indexAvatar > 0)
				{
					avatar.GetChild(0).GetChild(0).GetComponent<Image>().sprite = gm.listAvatarChoose[indexAvatar - 1];
					if (i == 0 && isTop)
					{
						avatarTop.GetComponent<GetInforTop1>().avatarTop.sprite = gm.listAvatarChoose[indexAvatar - 1];
					}
				}
				else
				{
					StartCoroutine(LoadAvatarPlayerD(Modules.linkGetAvatar + info[5] + ".jpg", i, avatar.GetChild(0).GetChild(0).GetComponent<Image>()));
				}
			}
			// Unlike the other brackets, D hides the loading circle after its rows are built.
			loadingCicle.SetActive(false);
		}
	}
	IEnumerator GetMyScore()
	{
		// The device id identifies this player to the server and also names the player's uploaded
		// picture file below.
		string idDevice = SystemInfo.deviceUniqueIdentifier;
		WWWForm form = new WWWForm();
		form.AddField("idDevice", idDevice);
		WWW _resuilt = new WWW(Modules.linkGetMyScore, form);
		float runTime = 0;
		while (!_resuilt.isDone && runTime < Modules.maxTime)
		{
			runTime += Modules.requestTime;
			yield return new WaitForSeconds(Modules.requestTime);
		}
		yield return _resuilt;
		if (_resuilt.text != "null" && _resuilt.text != string.Empty)
		{
			// Only the first line is used; its field 3 is the rank, while fields 1, 2 and 4 are
			// laid out as in the bracket rows.
			string[] listScore = _resuilt.text.TrimEnd('\n').Split('\n');
			//Lấy danh sách dòng chơi
			string[] info = listScore[0].Split(';');
			// A non-numeric rank throws here, which ends the coroutine and leaves the panel
			// showing the values set in CallStart.
			int index = int.Parse(info[3]);
			myIndex.text = index.ToString();
			// Uses the same rank background scheme as the bracket rows.
			if (index == 1)
			{
				containMyAvatar.GetComponent<Image>().sprite = gm.bgTop1;
				containMyAvatar.transform.GetChild(1).gameObject.SetActive(true);
				containMyAvatar.transform.GetChild(2).gameObject.SetActive(false);
			}
			else if (index == 2)
			{
				containMyAvatar.GetComponent<Image>().sprite = gm.bgTop2;
				containMyAvatar.transform.GetChild(1).gameObject.SetActive(false);
				containMyAvatar.transform.GetChild(2).gameObject.SetActive(false);
			}
			else if (index == 3)
			{
				containMyAvatar.GetComponent<Image>().sprite = gm.bgTop3;
				containMyAvatar.transform.GetChild(1).gameObject.SetActive(false);
				containMyAvatar.transform.GetChild(2).gameObject.SetActive(false);
			}
			else if (index == 4)
			{
				containMyAvatar.GetComponent<Image>().sprite = gm.bgTop4;
				containMyAvatar.transform.GetChild(1).gameObject.SetActive(false);
				containMyAvatar.transform.GetChild(2).gameObject.SetActive(false);
			}
			else
			{
				containMyAvatar.GetComponent<Image>().sprite = gm.bgOther;
				containMyAvatar.transform.GetChild(1).gameObject.SetActive(false);
				containMyAvatar.transform.GetChild(2).gameObject.SetActive(true);
				// Ranks past 999 show "?" in the panel but keep the number on the rank bar, which
				// switches to "???" only past 99999. For example, rank 1500 shows "?" here and
				// "1500" on the bar.
				if (index > 999) {
					myIndex.text = "?";
				}
			}
			gm.mineRankBar.GetComponent<MineRankController>().myRank.text = index.ToString();
			if (index > 99999) {
				gm.mineRankBar.GetComponent<MineRankController>().myRank.text = "???";
			}
			//End BG
			myName.text = info[1];
			myScore.text = info[2];
			myBadge.sprite = Modules.GetBadgeForLevel(int.Parse(info[2]));
			// As in the bracket rows, a positive index picks a built-in avatar. Otherwise the
			// picture uploaded under this device id is downloaded and also shown on the rank bar.
			int indexAvatar = int.Parse(info[4]);
			if (indexAvatar > 0)
			{
				myAvatar.sprite = gm.listAvatarChoose[indexAvatar - 1];
				gm.mineRankBar.GetComponent<MineRankController>().myAvatar.sprite = myAvatar.sprite;
			}
			else
			{
				StartCoroutine(LoadMyAvatar(Modules.linkGetAvatar + idDevice + ".jpg"));
			}
		}
		// Runs whether or not the reply had data, so the request is released on every path.
		_resuilt.Dispose();
	}
	//Load avatar
	IEnumerator LoadMyAvatar(string url)
	{
		// Unlike the score requests, this download has no time limit and waits until it finishes
		// or reports an error.
		WWW www = new WWW(url);
		while (!www.isDone && string.IsNullOrEmpty(www.error))
		{
			yield return new WaitForSeconds(Modules.requestTime);
		}
		// Each read of www.texture makes a new texture, so it is read once.
		Texture2D texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
		// texture is null whenever an error was reported, so the sprite is built only from a
		// finished, error-free download.
		if (string.IsNullOrEmpty(www.error) && url != "Null" && texture != null)
		{
			int widht = texture.width;
			int height = texture.height;
			// The sprite rect is cropped, not scaled, to at most 128 by 128 from the bottom-left
			// corner, with the pivot at (0,0). For example, a 300 by 90 picture gives a 128 by 90
			// rect.
			if (widht > 128)
			{
				widht = 128;
			}
			if (height > 128)
			{
				height = 128;
			}
			myAvatar.sprite = Sprite.Create(texture, new Rect(0, 0, widht, height), new Vector2(0.0f, 0.0f));
			gm.mineRankBar.GetComponent<MineRankController>().myAvatar.sprite = myAvatar.sprite;
		}
		www.Dispose();
	}
	//avatar
	IEnumerator LoadAvatarPlayerA(string url, int index, Image avatar)
	{
		WWW www = new WWW(url);
		// Waits without a time limit until the download finishes or fails.
		while (!www.isDone && string.IsNullOrEmpty(www.error))
		{
			yield return new WaitForSeconds(Modules.requestTime);
		}
		// avatar compares equal to null once its row has been destroyed, for example by a later
		// reload, and then the result is dropped.
		if (string.IsNullOrEmpty(www.error) && url != "Null" && www.texture != null && avatar != null)
		{
			// Writes into the placeholder slot that GetScoreA added for this row.
			listAvatarPlayerA[index] = www.texture;
			int widht = listAvatarPlayerA[index].width;
			int height = listAvatarPlayerA[index].height;
			if (widht > 128)
			{
				widht = 128;
			}
			if (height > 128)
			{
				height = 128;
			}
			avatar.sprite = Sprite.Create(listAvatarPlayerA[index], new Rect(0, 0, widht, height), new Vector2(0.0f, 0.0f));
			// Row 0 is the top of its bracket, so its downloaded picture is also shown on
			// avatarTop when its bracket is the board's top.
			if (index == 0 && topBracket == 1) {
				// topBracket 1 means bracket A claimed the top, so its first row's picture
				// replaces the avatarTop picture.
				avatarTop.GetComponent<GetInforTop1> ().avatarTop.sprite = avatar.sprite;
			}
		}
		www.Dispose();
	}
	IEnumerator LoadAvatarPlayerB(string url, int index, Image avatar)
	{
		WWW www = new WWW(url);
		while (!www.isDone && string.IsNullOrEmpty(www.error))
		{
			yield return new WaitForSeconds(Modules.requestTime);
		}
		if (string.IsNullOrEmpty(www.error) && url != "Null" && www.texture != null && avatar != null)
		{
			listAvatarPlayerB[index] = www.texture;
			int widht = listAvatarPlayerB[index].width;
			int height = listAvatarPlayerB[index].height;
			if (widht > 128)
			{
				widht = 128;
			}
			if (height > 128)
			{
				height = 128;
			}
			avatar.sprite = Sprite.Create(listAvatarPlayerB[index], new Rect(0, 0, widht, height), new Vector2(0.0f, 0.0f));
			// topBracket equals 2 only while A has shown no rows; if A later takes over, this
			// check fails.
			if (index == 0 && topBracket == 2)
			{
				avatarTop.GetComponent<GetInforTop1>().avatarTop.sprite = avatar.sprite;
			}
		}
		www.Dispose();
	}
	IEnumerator LoadAvatarPlayerC(string url, int index, Image avatar)
	{
		WWW www = new WWW(url);
		while (!www.isDone && string.IsNullOrEmpty(www.error))
		{
			yield return new WaitForSeconds(Modules.requestTime);
		}
		if (string.IsNullOrEmpty(www.error) && url != "Null" && www.texture != null && avatar != null)
		{
			listAvatarPlayerC[index] = www.texture;
			int widht = listAvatarPlayerC[index].width;
			int height = listAvatarPlayerC[index].height;
			if (widht > 128)
			{
				widht = 128;
			}
			if (height > 128)
			{
				height = 128;
			}
			avatar.sprite = Sprite.Create(listAvatarPlayerC[index], new Rect(0, 0, widht, height), new Vector2(0.0f, 0.0f));
			// topBracket equals 3 only while neither A nor B has shown rows.
			if (index == 0 && topBracket == 3)
			{
				avatarTop.GetComponent<GetInforTop1>().avatarTop.sprite = avatar.sprite;
			}
		}
		www.Dispose();
	}
	IEnumerator LoadAvatarPlayerD(string url, int index, Image avatar)
	{
		WWW www = new WWW(url);
		while (!www.isDone && string.IsNullOrEmpty(www.error))
		{
			yield return new WaitForSeconds(Modules.requestTime);
		}
		if (string.IsNullOrEmpty(www.error) && url != "Null" && www.texture != null && avatar != null)
		{
			listAvatarPlayerD[index] = www.texture;
			int widht = listAvatarPlayerD[index].width;
			int height = listAvatarPlayerD[index].height;
			if (widht > 128)
			{
				widht = 128;
			}
			if (height > 128)
			{
				height = 128;
			}
			avatar.sprite = Sprite.Create(listAvatarPlayerD[index], new Rect(0, 0, widht, height), new Vector2(0.0f, 0.0f));
			// topBracket equals 4 only when no higher bracket has shown rows.
			if (index == 0 && topBracket == 4)
			{
				avatarTop.GetComponent<GetInforTop1>().avatarTop.sprite = avatar.sprite;
			}
		}
		www.Dispose();
	}
	public void ButtonEditClick()
	{
		// Ignored while already editing, so repeated clicks do not restart the animation or reset
		// the input.
		if (!editing)
		{
			editing = true;
			selectAvatar.SetActive(true);
			selectAvatar.GetComponent<Animator>().Play("ContainInfoShow");
			// Marks the current choice by showing child 0 only on the containAvatar child whose
			// indexAvatar equals Modules.indexAvatar; every other child's marker is hidden.
			foreach (Transform child in gm.containAvatar.transform)
			{
				if (child.GetComponent<AvatarChoose>().indexAvatar == Modules.indexAvatar)
				{
					child.GetChild(0).gameObject.SetActive(true);
				}
				else
				{
					child.GetChild(0).gameObject.SetActive(false);
				}
			}
			// Swaps the name label for the input, prefilled with the shown name.
			myInput.gameObject.SetActive(true);
			myInput.text = myName.text;
			myName.gameObject.SetActive(false);
			butSave.SetActive(true);
			butExit.SetActive(true);
		}
	}
	public void ButtonSaveClick()
	{
		if (editing)
		{
			editing = false;
			selectAvatar.GetComponent<Animator>().Play("ContainInfoHide");
			// An empty input falls back to the shown name, so a blank name is never saved.
			if (myInput.text == string.Empty)
			{
				myInput.text = myName.text;
			}
			PlayerPrefs.SetString("yourName", myInput.text);
			//Save my avatar
			PlayerPrefs.SetInt("IndexAvatar", Modules.indexAvatar);
			PlayerPrefs.SetInt("UseMyImage", Modules.useMyAvatar);
			// Save writes the preferences to disk before CallStart reads them back.
			PlayerPrefs.Save();
			// CallStart resets the buttons and input and reloads the whole board, posting the
			// score again with the new name and avatar.
			CallStart();
		}
	}
	public void ButtonExitClick()
	{
		// Leaves edit mode without writing PlayerPrefs, so the shown name and avatar stay as they
		// were.
		if (editing)
		{
			editing = false;
			selectAvatar.GetComponent<Animator>().Play("ContainInfoHide");
			if (myInput.text == string.Empty)
			{
				myInput.text = myName.text;
			}
			// Restores the view that CallStart sets up: buttons and input hidden, and the name
			// label shown.
			butSave.SetActive(false);
			butExit.SetActive(false);
			myInput.gameObject.SetActive(false);
			myName.gameObject.SetActive(true);
		}
	}
}
