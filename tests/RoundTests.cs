/*
 * Covers round mechanics on a freshly started game: lives, fruit spawning by level, level rewards,
 * sounds and two helpers. Checks that depend on the level change the LevCount pref directly and
 * call the Modules checks again without restarting, so the same scene is read at two levels.
 * Spawning is random, so the tests compare the set of spawned names rather than counts.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoundTests
{
    [Fact]
    public void LivesRunOutAndReset()
    {
        TestGame.Start();
        LifeController lives = TestGame.Get<LifeController>("Lives");
        // The lives object starts with three hearts.
        Assert.Equal(3, lives.transform.childCount);
        lives.ReductLife(2);
        // After ReductLife(2) the first two hearts play their animation, the third is untouched,
        // and CheckGameOver is still false.
        Assert.Equal(new[] { "BGLifePlay", "BGLifePlay", "" }, lives.transform.Cast<Transform>().Select(h => h.GetComponent<Animator>().state));
        Assert.False(lives.CheckGameOver());
        // A larger reduction ends the game. ResetLife then sets every heart back to idle and
        // clears game over.
        lives.ReductLife(5);
        Assert.True(lives.CheckGameOver());
        lives.ResetLife();
        Assert.All(lives.transform.Cast<Transform>(), h => Assert.Equal("BGLifeIdle", h.GetComponent<Animator>().state));
        Assert.False(lives.CheckGameOver());
    }

    static string[] Spawn(int count)
    {
        Transform parent = Scene.Find("Scene").transform;
        // Each spawner gets haveBoom, so Boom may appear at any level. After one 0.1 s frame, each
        // spawner's first child names what it made, and the names are deduplicated and sorted.
        var spawners = Enumerable.Range(0, count).Select(i => new GameObject("Spawn")).ToList();
        foreach (GameObject spawner in spawners)
        {
            spawner.transform.SetParent(parent);
            spawner.AddComponent<RandomFruits>().haveBoom = true;
        }
        EngineHost.Frame(0.1f);
        return spawners.Select(s => s.transform.GetChild(0).name).Distinct().OrderBy(n => n).ToArray();
    }

    [Fact]
    public void SpawnsOnlyWhatTheLevelAllows()
    {
        TestGame.Start("LevCount=1");
        int before = Modules.TotalFruit;
        // With 300 spawners, each allowed kind is all but certain to appear. TotalFruit grows by
        // at least 150 and by less than 300, so not every spawn is counted.
        Assert.Equal(new[] { "Apple", "Banana", "Boom" }, Spawn(300));
        Assert.InRange(Modules.TotalFruit - before, 150, 299);
        // Raising LevCount to 5 without restarting lets the next spawners also make Bomb, Lemon,
        // Orange and Watermelon.
        PlayerPrefs.SetInt("LevCount", 5);
        Assert.Equal(new[] { "Apple", "Banana", "Bomb", "Boom", "Lemon", "Orange", "Watermelon" }, Spawn(300));
    }

    [Fact]
    public void LevelRewards()
    {
        TestGame.Start("LevCount=3");
        GameObject bar = Scene.Find("BarCocktail"), box = Scene.Find("BoxCocktail");
        // At level 3 the bar shows PinaColada with an empty fill, and the new cocktail box stays
        // closed.
        Modules.UpdateListCocktailNow();
        Assert.Equal("PinaColada", bar.transform.GetChild(0).GetComponent<Image>().sprite.name);
        Assert.Equal(0, bar.transform.GetChild(1).GetChild(0).GetComponent<Image>().fillAmount);
        Assert.False(box.activeSelf);
        Modules.CheckNewBadge();
        Assert.Equal("Badge0", Scene.Find("BadgeImage").GetComponent<Image>().sprite.name);
        // Level 3 announces Lemon and Bomb as new fruit but not Orange, and the speed bar is still
        // hidden.
        Modules.CheckShowNewFruits();
        Assert.True(Scene.Find("BoxNewLemon").activeSelf && Scene.Find("BoxNewBomb").activeSelf);
        Assert.False(Scene.Find("BoxNewOrange").activeSelf);
        Modules.CheckShowXSpeed();
        Assert.False(Scene.Find("BarXSpeed").activeSelf);

        // At level 6 the new cocktail box opens on PinaColada and the bar hides. The badge
        // animator gets the TriPlay trigger, Badge5 belongs to level 6, and the speed bar appears.
        PlayerPrefs.SetInt("LevCount", 6);
        Modules.UpdateListCocktailNow();
        Assert.True(box.activeSelf);
        Assert.Equal("PinaColada", Scene.Find("NewCocktail").GetComponent<Image>().sprite.name);
        Assert.False(bar.activeSelf);
        Modules.CheckNewBadge();
        Assert.Equal("TriPlay", Scene.Find("MyBadge").GetComponent<Animator>().trigger);
        Assert.Equal("Badge5", Modules.GetBadgeForLevel(6).name);
        Modules.CheckShowXSpeed();
        Assert.True(Scene.Find("BarXSpeed").activeSelf);

        // The random cocktail image must come from its own list.
        Assert.Contains(TestGame.Get<RandomCocktail>("Cocktail").myImage.sprite, TestGame.Get<RandomCocktail>("Cocktail").listCocktail);
    }

    [Fact]
    public void WowPlaysEveryEighthCallAndResets()
    {
        TestGame.Start();
        AudioSource wow = TestGame.Get<AudioSource>("PlayWow");
        // Seven false calls and then a true one play nothing. The true call resets the count, so
        // one more false call still plays nothing.
        for (int i = 0; i < 7; i++) Modules.CheckPlayWow(false);
        Modules.CheckPlayWow(true);
        Modules.CheckPlayWow(false);
        Assert.Null(wow.played);
        // Seven more false calls make the eighth since the reset, and the eighth plays a wow clip.
        for (int i = 0; i < 7; i++) Modules.CheckPlayWow(false);
        Assert.StartsWith("wow", wow.played.name);
    }

    [Fact]
    public void SoundsPlay()
    {
        TestGame.Start();
        // CallPlayAudio plays the music clip, and PlayAudioDone plays a clip whose name starts
        // with done.
        TestGame.Get<PlayAudio>("Sound").CallPlayAudio();
        Assert.Equal("music", TestGame.Get<AudioSource>("Music").played.name);
        TestGame.Get<PlayListAudio>("Sounds").PlayAudioDone();
        Assert.StartsWith("done", TestGame.Get<AudioSource>("Sounds").played.name);
    }

    [Fact]
    public void Helpers()
    {
        var texture = new Texture2D(2, 3);
        texture.SetPixels(Enumerable.Range(0, 6).Select(i => new Color(i / 6f, 0, 0)).ToArray());
        // ChangeFormat returns a new texture of the same size and pixels in the requested format.
        Texture2D copy = texture.ChangeFormat(TextureFormat.RGB24);
        Assert.NotSame(texture, copy);
        Assert.Equal((2, 3), (copy.width, copy.height));
        Assert.Equal(texture.GetPixels(), copy.GetPixels());
        // CheckChristmas is true only from 22 to 27 December by local date.
        Assert.Equal(DateTime.Now.Month == 12 && DateTime.Now.Day >= 22 && DateTime.Now.Day <= 27, Modules.CheckChristmas());
    }
}
