/*
 * Exercises the leaderboard, profile editing and the rank bar against a score server started on a
 * loopback port for each test. Other devices' scores and pictures are posted to the server over
 * HTTP. The game is then started with prefs giving its own level count, name and avatar, and
 * LeadBoard.CallStart loads the board. RunUntilIdle lets the requests finish before the lists are
 * read. The helpers turn the scene into strings: Rows formats the visible rows of a list, Shown
 * and Marked read images and avatar marks, and Picture writes a JPG of a chosen size to a temp
 * file.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BoardTests
{
    /// <summary>
    /// Follows the slash-separated path one child name at a time with Transform.Find, so
    /// "Avatar/BGIndex/Rank" makes three Find calls from the row.
    /// </summary>
    static string Text(Transform t, string path) => path.Split('/').Aggregate(t, (at, n) => at.Find(n)).GetComponent<Text>().text;

    /// <summary>
    /// Skip(1) leaves out the list's first child, and hidden rows are dropped. Each row becomes
    /// rank, name, score, badge sprite, weapon sprite and avatar sprite, for example "1 A 1000
    /// Badge100 Weapon1 Avatar3".
    /// </summary>
    static string[] Rows(string list) => Scene.Find(list).transform.Cast<Transform>().Skip(1).Where(r => r.gameObject.activeSelf)
        .Select(r => $"{Text(r, "Avatar/BGIndex/Rank")} {Text(r, "Name")} {Text(r, "Score")} {r.Find("Badge").GetComponent<Image>().sprite.name} "
            + $"{r.Find("Weapon").GetComponent<Image>().sprite.name} {r.Find("Avatar").GetChild(0).GetChild(0).GetComponent<Image>().sprite}").ToArray();

    /// <summary>
    /// Single throws unless the object has exactly one Image; an Image with no sprite gives null
    /// instead of an exception.
    /// </summary>
    static string Shown(string name) => Scene.Find(name).GetComponents<Component>().OfType<Image>().Single().sprite?.ToString();

    static string Picture(int width, int height)
    {
        string path = Path.GetTempFileName();
        File.WriteAllBytes(path, new Texture2D(width, height).EncodeToJPG());
        return path;
    }

    [Fact]
    public void LeaderboardShowsEachBracketInOrder()
    {
        using WebApplication server = TestGame.StartServer(out string url);
        // Six scores spread over the four lists: 1000 alone in ListA, 999 and 500 in ListB, 100 in
        // ListC beside the player's own 120, and 99 and 7 in ListD.
        foreach (var (device, score, avatar) in new[] { ("a", 1000, 3), ("b", 999, 0), ("c", 500, 2), ("d", 100, 1), ("e", 99, 5), ("f", 7, 6) })
            TestGame.Post(url, device, device.ToUpper(), score, avatar);
        // The upload is named after device b, and the B row later shows that 200x90 picture as
        // 128x90.
        Assert.Equal("Done", new HttpClient().PostAsync(url + "/UpAvatar.php", new MultipartFormDataContent
            { { new ByteArrayContent(File.ReadAllBytes(Picture(200, 90))), "fileUpload", "b.jpg" } }).Result.Content.ReadAsStringAsync().Result);
        TestGame.Start("LevCount=120\nyourName=Me\nIndexAvatar=4", url);
        LeadBoard board = TestGame.Get<LeadBoard>("LeadBoard");
        board.CallStart();
        EngineHost.RunUntilIdle();
        // Rank numbers restart at 1 in every list.
        Assert.Equal(new[] { "1 A 1000 Badge100 Weapon1 Avatar3" }, Rows("ListA"));
        Assert.Equal(new[] { "1 B 999 Badge100 Weapon1 picture 128x90", "2 C 500 Badge100 Weapon1 Avatar2" }, Rows("ListB"));
        Assert.Equal(new[] { "1 Me 120 Badge100 Weapon0 Avatar4", "2 D 100 Badge20 Weapon1 Avatar1" }, Rows("ListC"));
        Assert.Equal(new[] { "1 E 99 Badge20 Weapon1 Avatar5", "2 F 7 Badge5 Weapon1 Avatar6" }, Rows("ListD"));
        // myIndex is the overall place: 1000, 999 and 500 are above the own 120, so it reads 4.
        Assert.Equal(("4", "Me", "120", "Badge100", "Avatar4"), (board.myIndex.text, board.myName.text, board.myScore.text, board.myBadge.sprite.name, board.myAvatar.sprite.name));
        // The top panel shows the highest score, A with 1000.
        Assert.Equal(("A", "Avatar3"), (Text(board.avatarTop.transform, "TopName"), Shown("TopAvatar")));
        Assert.True(board.listScoreParent.activeSelf && !board.loadingCicle.activeSelf);

        // A second CallStart must replace rows rather than add to them, so ListD still has its
        // first child plus two rows.
        board.CallStart();
        EngineHost.RunUntilIdle();
        Assert.Equal(3, board.listScoreD.transform.childCount);
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void TopPlayerIsTheHighestBracketsFirstWhateverArrivesLast()
    {
        using WebApplication server = TestGame.StartServer(out string url);
        // A low score with its own uploaded 10x10 picture lands in ListD, while the player's own
        // 1200 is the highest score.
        TestGame.Post(url, "low", "Low", 5, 0);
        new HttpClient().PostAsync(url + "/UpAvatar.php", new MultipartFormDataContent
            { { new ByteArrayContent(File.ReadAllBytes(Picture(10, 10))), "fileUpload", "low.jpg" } }).Wait();
        TestGame.Start("LevCount=1200\nyourName=Top", url);
        LeadBoard board = TestGame.Get<LeadBoard>("LeadBoard");
        board.CallStart();
        EngineHost.RunUntilIdle();
        // The small picture is shown at its own size, 10x10.
        Assert.Equal("picture 10x10", Scene.Find("ListD").transform.GetChild(1).Find("Avatar").GetChild(0).GetChild(0).GetComponent<Image>().sprite.ToString());
        // The top panel shows the player's own entry even though the other row's picture arrives
        // later. With no IndexAvatar pref, the avatar is Avatar1.
        Assert.Equal(("Top", "Avatar1"), (Text(board.avatarTop.transform, "TopName"), Shown("TopAvatar")));
    }

    [Fact]
    public void ListShowsWithoutBracketDRowsAndStaysHiddenWithoutServer()
    {
        // The first half uses a server with no other scores, and the list must still open.
        using (WebApplication server = TestGame.StartServer(out string url))
        {
            TestGame.Start("LevCount=600", url);
            TestGame.Get<LeadBoard>("LeadBoard").CallStart();
            EngineHost.RunUntilIdle();
            Assert.True(Scene.Find("ListScore").activeSelf);
            Assert.False(Scene.Find("Loading").activeSelf);
        }
        TestGame.Start("LevCount=600");
        TestGame.Get<LeadBoard>("LeadBoard").CallStart();
        EngineHost.RunUntilIdle();
        Assert.False(Scene.Find("ListScore").activeSelf);
        Assert.True(Scene.Find("Loading").activeSelf);
        Assert.Equal("???", TestGame.Get<MineRankController>("MineRank").myRank.text);
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void ProfileEditing()
    {
        using WebApplication server = TestGame.StartServer(out string url);
        TestGame.Start("LevCount=3\nyourName=Old\nIndexAvatar=2", url);
        LeadBoard board = TestGame.Get<LeadBoard>("LeadBoard");
        board.CallStart();
        EngineHost.RunUntilIdle();
        // Edit mode opens the avatar selector, the name input filled with the stored name, and the
        // save button, with only the stored avatar marked.
        board.ButtonEditClick();
        Assert.True(board.selectAvatar.activeSelf && board.myInput.gameObject.activeSelf && board.butSave.activeSelf);
        Assert.Equal("Old", board.myInput.text);
        Assert.Equal(new[] { "Avatar2" }, Marked());
        // Clicking another avatar moves the mark, leaving only that one marked.
        TestGame.Get<AvatarChoose>("Avatar5").OnClick();
        Assert.Equal(new[] { "Avatar5" }, Marked());
        board.myInput.SetTextWithoutNotify("New Name");
        board.ButtonSaveClick();
        EngineHost.RunUntilIdle();
        // Saving stores the name and avatar, sets UseMyImage to 0 and updates the board; as the
        // only player, the own place is 1.
        Assert.Equal(("New Name", 5, 0), (PlayerPrefs.GetString("yourName"), PlayerPrefs.GetInt("IndexAvatar"), PlayerPrefs.GetInt("UseMyImage")));
        Assert.Equal(("New Name", "Avatar5", "1"), (board.myName.text, board.myAvatar.sprite.name, board.myIndex.text));
        // The server's record for this device ends with the new name, the level count 3 and avatar
        // 5.
        Assert.EndsWith(";New Name;3;1;5", new HttpClient().PostAsync(url + "/GetMyScore.php", new FormUrlEncodedContent(new[]
            { new System.Collections.Generic.KeyValuePair<string, string>("idDevice", SystemInfo.deviceUniqueIdentifier) })).Result.Content.ReadAsStringAsync().Result);

        board.ButtonEditClick();
        // An empty name is rejected at once, before any request runs, so the stored name stays.
        board.myInput.SetTextWithoutNotify("");
        board.ButtonSaveClick();
        Assert.Equal("New Name", PlayerPrefs.GetString("yourName"));
        EngineHost.RunUntilIdle();
        board.ButtonEditClick();
        board.myInput.SetTextWithoutNotify("Dropped");
        // Exit discards the typed name and closes the input and the save button.
        board.ButtonExitClick();
        Assert.Equal("New Name", PlayerPrefs.GetString("yourName"));
        Assert.False(board.myInput.gameObject.activeSelf || board.butSave.activeSelf);
    }

    /// <summary>
    /// An avatar counts as marked when its first child is active.
    /// </summary>
    static string[] Marked() => Scene.Find("Avatars").transform.Cast<Transform>().Where(a => a.GetChild(0).gameObject.activeSelf).Select(a => a.name).ToArray();

    [Fact]
    public void OwnPictureIsUploadedAndShownOnBoardAndRankBar()
    {
        using WebApplication server = TestGame.StartServer(out string url);
        TestGame.Start("LevCount=3\nIndexAvatar=3", url);
        // GAME_GALLERY_FILE supplies the picture that choosing Avatar0 loads as the player's own
        // image, here 300x200.
        Environment.SetEnvironmentVariable("GAME_GALLERY_FILE", Picture(300, 200));
        LeadBoard board = TestGame.Get<LeadBoard>("LeadBoard");
        board.CallStart();
        EngineHost.RunUntilIdle();
        board.ButtonEditClick();
        TestGame.Get<AvatarChoose>("Avatar0").OnClick();
        // Picking the own picture sets useMyAvatar to 1, keeps indexAvatar at 3 and holds the
        // image at its full width of 300.
        Assert.Equal((1, 3, 300), (Modules.useMyAvatar, Modules.indexAvatar, Modules.imageAvatar.width));
        board.ButtonSaveClick();
        EngineHost.RunUntilIdle();
        Assert.Equal(1, PlayerPrefs.GetInt("UseMyImage"));
        // After saving, the board and the rank bar both show the picture at 128x128, and the
        // server serves it under the device id.
        Assert.Equal("picture 128x128", board.myAvatar.sprite.ToString());
        Assert.Equal("picture 128x128", TestGame.Get<MineRankController>("MineRank").myAvatar.sprite.ToString());
        Assert.Equal(HttpStatusCode.OK, new HttpClient().GetAsync(url + "/avatars/" + SystemInfo.deviceUniqueIdentifier + ".jpg").Result.StatusCode);
    }

    [Fact]
    public void RankBarShowsRankAndAvatar()
    {
        using WebApplication server = TestGame.StartServer(out string url);
        TestGame.Post(url, "x", "X", 50, 1);
        TestGame.Start("LevCount=9\nIndexAvatar=6", url);
        MineRankController rank = TestGame.Get<MineRankController>("MineRank");
        // Until the request finishes the rank reads "???". Then the other score of 50 is above the
        // own 9, giving rank 2.
        rank.CallReload(true);
        Assert.Equal("???", rank.myRank.text);
        EngineHost.RunUntilIdle();
        Assert.Equal(("2", "Avatar6"), (rank.myRank.text, rank.myAvatar.sprite.name));
    }
}
