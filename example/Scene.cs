// The host's part of the engine: builds the scene that the game's scripts expect, with placeholder art.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Builds every object the scripts look up and hands them their fields, then finds objects by name
/// for the host.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Parent of the fruit and boom templates; it is created inactive, so the templates are not
    /// live objects themselves.
    /// </summary>
    static Transform prefabs;

    /// <summary>
    /// A null parent makes the object a root.
    /// </summary>
    static GameObject Obj(string name, Transform parent, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent);
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// Each component gets an object of its own, named for it.
    /// </summary>
    static T Add<T>(string name, Transform parent, bool active = true) where T : Component, new() =>
        Obj(name, parent, active).AddComponent<T>();

    /// <summary>
    /// Sprite.Create takes the texture's name, so each sprite prints as its art name, such as
    /// Apple.
    /// </summary>
    static Sprite Art(string name) => Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), new Vector2(0, 0));

    static Image Picture(string name, Transform parent, string art, bool active = true)
    {
        Image image = Add<Image>(name, parent, active);
        image.sprite = art == null ? null : Art(art);
        return image;
    }

    static AudioSource Sound(string name, Transform parent, string clip)
    {
        AudioSource source = Add<AudioSource>(name, parent);
        source.clip = Clip(clip);
        return source;
    }

    static AudioClip Clip(string name) => new AudioClip { name = name };

    static GameObject Prefab(string art)
    {
        GameObject g = Obj(art, prefabs);
        g.AddComponent<SpriteRenderer>().sprite = Art(art);
        return g;
    }

    /// <summary>
    /// One entry for a level's new item: NewAt(2, 2, "Orange", s) gives index 2, level 2 and an
    /// inactive picture BoxNewOrange under the scene.
    /// </summary>
    static IndexLevelFruits NewAt(int index, int level, string art, Transform parent) =>
        new IndexLevelFruits { index = index, level = level, boxShow = Picture("BoxNew" + art, parent, art, false).gameObject };

    /// <summary>The first object of that name in the scene, active or not.</summary>
    public static GameObject Find(string name)
    {
        // The search is depth first over active and inactive objects; roots are pushed in their
        // order, so the last root is searched first.
        var stack = new Stack<Transform>(EngineHost.Roots.Select(r => r.transform));
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            if (t.name == name) return t.gameObject;
            // Children are pushed reversed so they pop in order. Names repeat, such as Title, Row
            // and Rank, and only the first one reached is found.
            foreach (Transform child in t.Cast<Transform>().Reverse()) stack.Push(child);
        }
        return null;
    }

    /// <summary>Points Modules' addresses at the score server, keeping each path, and builds the scene.</summary>
    public static void Build(string server)
    {
        // Only the path of each link is kept, so query and fragment are dropped: a link whose path
        // is /scores becomes the server followed by /scores. Each link must be an absolute URI, or
        // new Uri throws UriFormatException.
        Func<string, string> at = link => server + new Uri(link).AbsolutePath;
        Modules.linkGetMyScore = at(Modules.linkGetMyScore);
        Modules.linkGetScores = at(Modules.linkGetScores);
        Modules.linkPostScore = at(Modules.linkPostScore);
        Modules.linkPostAvatar = at(Modules.linkPostAvatar);
        Modules.linkGetAvatar = at(Modules.linkGetAvatar);

        prefabs = Obj("Prefabs", null, false).transform;
        // The scene stays inactive while it is filled and is switched on at the end;
        // GameManager.Awake copies its fields into Modules, so they must be set before activation.
        GameObject scene = Obj("Scene", null, false);
        Transform s = scene.transform;
        GameManager gm = Add<GameManager>("GameManager", s);
        Add<Modules>("Modules", s);

        // Fruits and booms; those that a level brings are listed with it and the box that shows them.
        string[] fruits = { "Apple", "Banana", "Orange", "Lemon", "Watermelon" };
        // Prefabs are in array order, so the indexes below mean 2 Orange, 3 Lemon and 4
        // Watermelon, coming at levels 2, 3 and 5.
        gm.listFriuts = fruits.Select(Prefab).ToList();
        gm.listIndexFruits = new List<IndexLevelFruits> { NewAt(2, 2, "Orange", s), NewAt(3, 3, "Lemon", s), NewAt(4, 5, "Watermelon", s) };
        // Index 1 in listIndexBooms is Bomb, which arrives at level 3.
        gm.listBooms = new[] { "Boom", "Bomb" }.Select(Prefab).ToList();
        gm.listIndexBooms = new List<IndexLevelFruits> { NewAt(1, 3, "Bomb", s) };
        // Spawner1 has no booms; Spawner2 and Spawner3 have them.
        for (int i = 1; i <= 3; i++) Add<RandomFruits>("Spawner" + i, s).haveBoom = i > 1;

        // Level rewards.
        gm.listLevelCocktail = new List<LevelCocktail>
        {
            new LevelCocktail(1, new List<Sprite> { Art("Mojito"), Art("Margarita") }),
            new LevelCocktail(3, new List<Sprite> { Art("Daiquiri") }),
            new LevelCocktail(6, new List<Sprite> { Art("PinaColada") }),
        };
        // Badges for levels 0, 5, 20, 100 and 1000, named Badge0 to Badge1000.
        gm.listLevelBadge = new[] { 0, 5, 20, 100, 1000 }.Select(l => new LevelBadge(l, Art("Badge" + l))).ToList();
        gm.barCocktail = Obj("BarCocktail", s);
        Picture("NextCocktail", gm.barCocktail.transform, null);
        Picture("Fill", Obj("Progress", gm.barCocktail.transform).transform, null);
        gm.boxCocktail = Obj("BoxCocktail", s, false);
        Picture("NewCocktail", Obj("Frame", gm.boxCocktail.transform).transform, null);
        RandomCocktail cocktail = Add<RandomCocktail>("Cocktail", s);
        // All the reward cocktails in level order: Mojito, Margarita, Daiquiri, PinaColada.
        cocktail.listCocktail = gm.listLevelCocktail.SelectMany(l => l.listCocktail).ToList();
        cocktail.myImage = cocktail.gameObject.AddComponent<Image>();
        gm.myBadge = Add<Animator>("MyBadge", s).gameObject;
        Picture("BadgeImage", gm.myBadge.transform, null);
        gm.playWow = Sound("PlayWow", s, null).gameObject;
        // RandomWowAudio plays through the AudioSource on its own object, which Sound created
        // first.
        gm.playWow.AddComponent<RandomWowAudio>().listAudio = new List<AudioClip> { Clip("wow1"), Clip("wow2"), Clip("wow3") };

        // The round: lives, timer, knife, coins, and the boxes that ask for a rewarded video.
        LifeController lives = Add<LifeController>("Lives", s);
        lives.maxLife = 3;
        Picture("Heart", lives.transform, "Heart").gameObject.AddComponent<Animator>();
        gm.barTimer = Picture("BarTimer", s, "TimerBar").gameObject;
        // TimerController drives the fillAmount of the Image on this same object.
        gm.barTimer.AddComponent<TimerController>();
        KnifeScript knife = Add<KnifeScript>("Knife", s);
        // Six sprites, Weapon0 to Weapon5; the knife starts on 0, the same default as the saved
        // KnifeSel.
        knife.listKnife = Enumerable.Range(0, 6).Select(i => Art("Weapon" + i)).ToList();
        knife.gameObject.AddComponent<SpriteRenderer>().sprite = knife.listKnife[0];
        // CoinScript writes into the Text on its own object.
        Add<Text>("Coins", s).gameObject.AddComponent<CoinScript>();
        gm.boxFailed = Obj("BoxFailed", s, false);
        gm.boxShowVideo = Obj("BoxShowVideo", s, false);
        // The x-speed bar starts hidden, like the boxes around it.
        gm.barXSpeed = Add<XSpeedController>("BarXSpeed", s, false).gameObject;
        gm.interPopupBox = Obj("InterPopup", s, false);

        // Sounds.
        Add<PlayAudio>("Sound", s).myAudio = Sound("Music", s, "music").gameObject;
        PlayListAudio sounds = Sound("Sounds", s, null).gameObject.AddComponent<PlayListAudio>();
        sounds.audioCreate = new List<AudioClip> { Clip("create1"), Clip("create2") };
        sounds.audioGoes = new List<AudioClip> { Clip("goes1"), Clip("goes2") };
        sounds.audioDone = new List<AudioClip> { Clip("done1"), Clip("done2") };

        // Ads and analytics.
        Add<FacebookController>("FacebookController", s);
        AdController ads = Add<AdController>("AdController", s);
        // GAME_ADS must name a TypeAds member exactly; this Enum.Parse overload is case-sensitive
        // and throws ArgumentException otherwise. Applovin is the default.
        ads.typeAds = Enum.Parse<TypeAds>(Environment.GetEnvironmentVariable("GAME_ADS") ?? "Applovin");
        ads.bannerAndroid = "banner-android";
        ads.interAnroid = "interstitial-android";
        ads.rewardAndroid = "rewarded-android";
        ads.bannerIOS = "banner-ios";
        ads.interIOS = "interstitial-ios";
        ads.rewardIOS = "rewarded-ios";
        ads.useBanner = true;

        // The weapons shop: Shop / ScrollView / Viewport / Weapons / <weapon number>, the preview is Shop's child 2.
        GameObject shop = Obj("Shop", s);
        Transform weapons = Obj("Weapons", Obj("Viewport", Obj("ScrollView", shop.transform).transform).transform).transform;
        Add<Text>("Title", shop.transform).text = "Weapons";
        // Added after ScrollView and Title, which makes it Shop's child 2; adding a child before
        // it moves that index.
        Picture("Preview", shop.transform, "Weapon0");
        for (int i = 0; i < 6; i++)
        {
            // Weapon buttons are named 0 to 5, the names KnifeSel reads as weapon numbers.
            GameObject weapon = Obj(i.ToString(), weapons);
            weapon.AddComponent<ButtonManager>();
            // Each icon turns 15 degrees more than the last, so weapon 3 is at 45; ButtonManager
            // copies an icon's turn to the preview.
            Picture("Icon", weapon.transform, "Weapon" + i).transform.localEulerAngles = new Vector3(0, 0, 15 * i);
            // Lock is the second child, after Icon, which KnifeSel.Check shows or hides by index
            // 1.
            Obj("Lock", weapon.transform);
            weapon.AddComponent<KnifeSel>().selectedMark = Obj("Selected", weapon.transform);
        }

        // The store and its product buttons.
        Purchaser purchaser = Add<Purchaser>("Purchaser", s);
        purchaser.productIAP = new List<ProductIAP>
        {
            new ProductIAP { Name = "Coins1000", ID = "com.game.coins1000", productType = ProductType.Consumable, Type = ModificationType.Normal, Count = 1000 },
            new ProductIAP { Name = "Coins5000", ID = "com.game.coins5000", productType = ProductType.Consumable, Type = ModificationType.Normal, Count = 5000 },
            new ProductIAP { Name = "Coins20000", ID = "com.game.coins20000", productType = ProductType.Consumable, Type = ModificationType.Normal, Count = 20000 },
            new ProductIAP { Name = "RemoveAds", ID = "com.game.removeads", productType = ProductType.NonConsumable, Type = ModificationType.RemoveAds },
            new ProductIAP { Name = "Special", ID = "com.game.special", productType = ProductType.NonConsumable, Type = ModificationType.Special },
        };
        // 3, 4 and 5 are names of weapon buttons built above.
        purchaser.listWeaponIAP = new List<int> { 3, 4, 5 };
        purchaser.containWeapon = weapons.gameObject;
        foreach (ProductIAP product in purchaser.productIAP)
        {
            // One button per product, named Buy plus its name (BuyRemoveAds), with a Price text.
            ProductButton button = Add<ProductButton>("Buy" + product.Name, s);
            button.Name = product.Name;
            button.price = Add<Text>("Price", button.transform);
        }

        // The rank bar and the leaderboard.
        gm.listAvatarChoose = Enumerable.Range(1, 6).Select(i => Art("Avatar" + i)).ToList();
        gm.bgTop1 = Art("BGTop1");
        gm.bgTop2 = Art("BGTop2");
        gm.bgTop3 = Art("BGTop3");
        gm.bgTop4 = Art("BGTop4");
        gm.bgOther = Art("BGOther");
        MineRankController rank = Add<MineRankController>("MineRank", s);
        rank.myAvatar = Picture("RankAvatar", rank.transform, null);
        rank.myRank = Add<Text>("Rank", rank.transform);
        gm.mineRankBar = rank.gameObject;

        LeadBoard board = Add<LeadBoard>("LeadBoard", s);
        Transform b = board.transform;
        board.loadingCicle = Obj("Loading", b);
        // The score lists start hidden, while Loading sits beside them.
        board.listScoreParent = Obj("ListScore", b, false);
        GameObject[] lists = new[] { "ListA", "ListB", "ListC", "ListD" }.Select(n => Obj(n, board.listScoreParent.transform)).ToArray();
        board.listScoreA = lists[0];
        board.listScoreB = lists[1];
        board.listScoreC = lists[2];
        board.listScoreD = lists[3];
        foreach (GameObject list in lists)
        {
            Add<Text>("Title", list.transform).text = list.name;
            // Each list gets a Title and an inactive Row, with the avatar first and its Frame,
            // Crown, Plain and BGIndex parts inside it.
            Transform row = Obj("Row", list.transform, false).transform;
            Transform avatar = Picture("Avatar", row, null).transform;
            Picture("Picture", Obj("Frame", avatar).transform, null);
            Obj("Crown", avatar);
            Obj("Plain", avatar);
            Add<Text>("Rank", Obj("BGIndex", avatar).transform);
            Add<Text>("Name", row);
            Add<Text>("Score", row);
            Picture("Badge", row, null);
            Picture("Weapon", row, null);
        }
        Transform mine = Obj("MyInfo", b).transform;
        board.myIndex = Add<Text>("MyIndex", mine);
        board.myName = Add<Text>("MyName", mine);
        board.myScore = Add<Text>("MyScore", mine);
        board.myBadge = Picture("MyBoardBadge", mine, null);
        // The avatar frame holds MyAvatar and the MyCrown and MyPlain marks.
        board.containMyAvatar = Picture("MyAvatarFrame", mine, null).gameObject;
        board.myAvatar = Picture("MyAvatar", board.containMyAvatar.transform, null);
        Obj("MyCrown", board.containMyAvatar.transform);
        Obj("MyPlain", board.containMyAvatar.transform);
        board.myInput = Add<InputField>("NameInput", b);
        board.butSave = Obj("ButSave", b);
        board.butExit = Obj("ButExit", b);
        // The board and the purchaser share one Weapons container.
        board.containWeapon = weapons.gameObject;
        GetInforTop1 top = Add<GetInforTop1>("Top1", b);
        top.nameTop = Add<Text>("TopName", top.transform);
        top.avatarTop = Picture("TopAvatar", top.transform, null);
        board.avatarTop = top.gameObject;
        board.selectAvatar = Add<Animator>("SelectAvatar", b, false).gameObject;
        gm.containAvatar = Obj("Avatars", board.selectAvatar.transform);
        // Seven choices, 0 the gallery and 1 to 6 built-in; each one's only child is Mark, which
        // AvatarChoose.Mark reaches as child 0 of every sibling, so containAvatar must hold
        // nothing else.
        for (int i = 0; i <= 6; i++)
        {
            AvatarChoose choose = Picture("Avatar" + i, gm.containAvatar.transform, i == 0 ? "Gallery" : "Avatar" + i).gameObject.AddComponent<AvatarChoose>();
            choose.indexAvatar = i;
            Obj("Mark", choose.transform, false);
        }

        scene.SetActive(true);
    }
}
