/*
 * Drives the stair game's GameManager through a scene assembled by hand in the test engine. The
 * tests check stair preparation, the order of state changes, obstacle and item choice, moving
 * stairs, object pooling and mystery-box events. Build creates the services, the character, the
 * camera and every prefab GameManager reads from private fields, then runs one frame so
 * GameManager prepares the game; each test calls Build before it touches gm. Private fields are
 * written and read by reflection, so the string names must match GameManager's fields exactly.
 * Stairs are told apart by their z position, and the objects on a stair are its active children.
 */
using System.Reflection;
using BeltezaGames;
using UnityEngine;
using Xunit;
using Random = UnityEngine.Random;

/// <summary>The stair game on a scene built as the game's scene holds it.</summary>
public class StairGameTests : GameTest
{
    GameManager gm;
    ServicesManager services;
    CharacterInfo character;
    PlayerController player;

    public StairGameTests()
    {
        // isRestart is static, so it outlives a test. After the reload in the first test, Build
        // goes straight from Prepare to Playing, and a later test must not start that way.
        SetStatic(typeof(GameManager), "isRestart", false);
        // A fixed seed makes the random obstacle counts, item picks and coin placement repeat from
        // run to run.
        Random.InitState(7);
    }

    public override void Dispose()
    {
        // The logs are gathered before base.Dispose and asserted after it, so the base cleanup
        // still runs when an exception or error was logged.
        var errors = Engine.Logs.Where(l => l.StartsWith("Exception") || l.StartsWith("Error")).ToList();
        base.Dispose();
        Assert.Empty(errors);
    }

    /// <summary>
    /// The template is kept inactive so that it never takes part in the scene itself; GameManager
    /// only clones it.
    /// </summary>
    static GameObject Prefab(string name, params Type[] types)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        foreach (var t in types) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// The box is 2 wide, 0.5 tall and 1 deep, which matches the step of 0.5 up and 1 forward that
    /// the first test expects between stairs.
    /// </summary>
    static Mesh Box() => new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(2, 0.5f, 1)) };

    /// <summary>
    /// GetField returns null for a misspelt name, so a wrong field name fails here with a
    /// NullReferenceException rather than silently doing nothing.
    /// </summary>
    void Set(string field, object value) => typeof(GameManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gm, value);

    /// <summary>
    /// This returns GameManager's own list, inactive pooled objects included, so counts show
    /// whether the pool grew.
    /// </summary>
    List<T> Pool<T>(string field) => (List<T>)typeof(GameManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(gm);

    List<T> Active<T>(string field) where T : Component => Pool<T>(field).Where(c => c.gameObject.activeInHierarchy).ToList();

    /// <summary>
    /// Ordering by z makes index 0 the stair nearest the start and Last() the stair most recently
    /// placed ahead.
    /// </summary>
    List<StairController> Stairs() => Active<StairController>("listStairControl").OrderBy(s => s.transform.position.z).ToList();

    /// <summary>
    /// Enumerating a Transform yields only its direct children, so nested parts of an item or
    /// obstacle are not counted separately.
    /// </summary>
    static List<T> On<T>(StairController s) where T : Component =>
        s.transform.Cast<Transform>().Where(c => c.gameObject.activeInHierarchy).Select(c => c.GetComponent<T>()).Where(c => c != null).ToList();

    /// <summary>
    /// Items and obstacles both count. The tests treat 5 as a stair with every position taken.
    /// </summary>
    static int Placed(StairController s) => On<Transform>(s).Count;

    /// <summary>Builds the scene and runs the first frame, in which GameManager prepares the game.</summary>
    void Build(params ItemData[] items)
    {
        services = Make<ServicesManager>("Services");
        foreach (var t in new[] { typeof(ScoreManager), typeof(CharacterManager), typeof(SoundManager), typeof(ShareManager), typeof(AudioSource) })
            services.gameObject.AddComponent(t);
        // The music checks in the first test compare the playing clip against this background
        // clip.
        services.SoundManager.background = new AudioClip();
        character = Make<CharacterInfo>("Character");
        character.stairMesh = Box();
        character.material = new Material();
        // Putting another object at index 0 makes the stair look come from the character at
        // SelectedIndex, not from the first entry.
        services.CharacterManager.characters = new[] { new GameObject("Other"), character.gameObject };
        services.CharacterManager.SelectedIndex = 1;
        player = Make<PlayerController>("Player");
        var cam = Make<Camera>("Camera");
        // Tagging the camera MainCamera lets Camera.main find it.
        cam.gameObject.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 3, -6);
        var first = Prefab("FirstStair", typeof(MeshFilter), typeof(MeshRenderer));
        first.GetComponent<MeshFilter>().mesh = Box();
        // The first stair is a live scene object, not a template, so it is switched back on.
        first.SetActive(true);

        gm = Make<GameManager>("GameManager");
        Set("waterMaterial", new Material());
        Set("waterColors", new[] { Color.black, Color.white });
        Set("firstStair", first.transform);
        Set("stairPrefab", Prefab("Stair", typeof(MeshFilter), typeof(MeshRenderer), typeof(StairController)));
        var fading = Prefab("FadingStair", typeof(MeshFilter), typeof(MeshRenderer), typeof(FadingStairController));
        fading.GetComponent<MeshRenderer>().material = new Material();
        Set("fadingStairPrefab", fading);
        // Every ItemType needs a prefab field and an explode field, and their names are built from
        // the enum name. For example, Bonus_Score becomes BonusScore, then bonusScore, so the
        // fields are bonusScorePrefab and bonusScoreExplodePrefab.
        foreach (ItemType type in Enum.GetValues<ItemType>())
        {
            var item = Prefab(type.ToString(), typeof(ItemController));
            item.GetComponent<ItemController>().itemType = type;
            var n = type.ToString().Replace("_", "");
            n = char.ToLower(n[0]) + n.Substring(1);
            Set(n + "Prefab", item);
            Set(n + "ExplodePrefab", Prefab(n + "Explode", typeof(ParticleSystem)).GetComponent<ParticleSystem>());
        }
        // The obstacle-destroying event draws its explosions from this prefab.
        Set("cubeExplodePrefab", Prefab("CubeExplode", typeof(ParticleSystem)).GetComponent<ParticleSystem>());
        Set("itemData", items);
        Set("obstaclePrefabs", new[] { Prefab("Obstacle", typeof(ObstacleController)) });
        Set("textMeshPrefab", Prefab("Text", typeof(TextMesh), typeof(TextMeshController)));
        // Empty arrays mean no mystery events and no moving stairs until a test sets its own data.
        Set("mysteryBoxEventData", new EventData[0]);
        Set("movingStairData", new MovingStairData[0]);
        // In this first frame GameManager lays out the stairs and enters Prepare.
        Engine.Frame();
    }

    [Fact]
    public void PreparesStairsThenPlaysRevivesEndsAndRestartsAtOnce()
    {
        // GameStateChanged is a static event, so the handler is removed in finally; otherwise it
        // would keep recording in later tests.
        var states = new List<GameState>();
        Action<GameState> record = states.Add;
        GameManager.GameStateChanged += record;
        try
        {
            Build();
            var stairs = Stairs();
            // Preparation places 15 stairs, each 0.5 higher and 1 farther than the one before, and
            // only stairs from the sixth on carry an item.
            Assert.Equal(15, stairs.Count);
            for (int i = 0; i < 15; i++)
            {
                Assert.Equal(new Vector3(0, 0.5f * (i + 1), i + 1), stairs[i].transform.position);
                Assert.Same(character.stairMesh, stairs[i].GetComponent<MeshFilter>().mesh);
                Assert.Same(character.material, stairs[i].GetComponent<MeshRenderer>().sharedMaterial);
                Assert.Equal(i < 5 ? 0 : 1, On<ItemController>(stairs[i]).Count);
            }
            Assert.Equal(GameState.Prepare, gm.GameState);

            var music = services.GetComponent<AudioSource>();
            gm.PlayingGame();
            // The background music starts between 0.4 and 0.6 seconds after PlayingGame, not at
            // once.
            Engine.RunSeconds(0.4f);
            Assert.False(music.isPlaying);
            Engine.RunSeconds(0.2f);
            Assert.True(music.isPlaying && music.loop);
            Assert.Same(services.SoundManager.background, music.clip);
            gm.Revive();
            Engine.RunSeconds(0.6f);
            Assert.False(music.isPlaying);
            gm.SetContinueGame();
            Engine.RunSeconds(0.6f);
            Assert.True(music.isPlaying);
            gm.GameOver();
            Engine.RunSeconds(0.6f);
            Assert.False(music.isPlaying);
            Assert.Equal(new[] { GameState.Prepare, GameState.Playing, GameState.Revive, GameState.Playing, GameState.GameOver }, states);

            // After the reload the static restart flag is set. The fresh Build therefore passes
            // through Prepare and straight into Playing.
            gm.LoadScene("Game", 0f);
            Engine.RunFrames(2);
            states.Clear();
            Build();
            Assert.Equal(new[] { GameState.Prepare, GameState.Playing }, states);
        }
        finally
        {
            GameManager.GameStateChanged -= record;
        }
    }

    [Fact]
    public void ObstaclesPerStairGrowWithScoreUpToTheMaximumAndTheFreePositions()
    {
        Build();
        gm.PlayingGame();
        // Most gives the largest obstacle count seen on 60 new stairs at one score, because the
        // number per stair is random up to a limit.
        int Most(int score)
        {
            services.ScoreManager.Score = score;
            Engine.Frame();
            int most = 0;
            for (int i = 0; i < 60; i++)
            {
                gm.CreateNextStair();
                var stair = Stairs().Last();
                var places = On<Transform>(stair).Select(c => c.localPosition).ToList();
                // No two objects on a stair may share a local position.
                Assert.Equal(places.Count, places.Distinct().Count());
                most = Math.Max(most, On<ObstacleController>(stair).Count);
            }
            return most;
        }
        // The limit rises from 1 to 2 at score 150 and is capped at 3 by default. Raising
        // maxObstacleNumber to 9 yields only 4, because the item holds one of the five positions.
        Assert.Equal(1, Most(149));
        Assert.Equal(2, Most(150));
        Assert.Equal(3, Most(1000));
        Set("maxObstacleNumber", 9);
        Assert.Equal(4, Most(1000));
    }

    [Fact]
    public void ItemIsTheFirstEligibleTypeWhoseChancePassesElseBonusScore()
    {
        var heart = new ItemData { itemType = ItemType.Heart, scoreToCreate = 100, frequency = 1 };
        Build(heart, new ItemData { itemType = ItemType.Magnet, frequency = 1 });
        ItemType Next(int score)
        {
            services.ScoreManager.Score = score;
            gm.CreateNextStair();
            return On<ItemController>(Stairs().Last()).Single().itemType;
        }
        // Both types have frequency 1, so the first eligible entry always wins. At 99 the heart's
        // scoreToCreate of 100 rules it out and the magnet is chosen; at 100 the heart comes
        // first.
        Assert.Equal(ItemType.Magnet, Next(99));
        Assert.Equal(ItemType.Heart, Next(100));
        Set("itemData", new[] { heart });
        // When no entry qualifies, a Bonus_Score item is placed; a frequency of 0 never passes its
        // chance.
        Assert.Equal(ItemType.Bonus_Score, Next(99));
        Set("itemData", new[] { new ItemData { itemType = ItemType.Magnet, frequency = 0 } });
        Assert.Equal(ItemType.Bonus_Score, Next(0));
    }

    [Fact]
    public void StairMovesBetweenItsLimitsOnlyWhileTheScoreIsInARange()
    {
        Build();
        Set("movingStairData", new[] { new MovingStairData { minScoreToCreate = 10, maxScoreToCreate = 20, minMovingSpeed = 1, maxMovingSpeed = 1,
            frequency = 1, limitLeft = -1, limitRight = 1, lerpType = new[] { LerpType.SmoothStep } } });
        (float, float) Span(int score)
        {
            services.ScoreManager.Score = score;
            gm.CreateNextStair();
            var stair = Stairs().Last();
            // The starting values lie outside any reachable x, so the first frame overwrites both.
            float min = 9, max = -9;
            for (int i = 0; i < 60; i++)
            {
                Engine.Frame();
                min = Math.Min(min, stair.transform.position.x);
                max = Math.Max(max, stair.transform.position.x);
            }
            return (min, max);
        }
        // Score 9 is below minScoreToCreate and score 20 is not inside the range, so both stairs
        // stay at x 0. Score 10 makes the stair sweep the whole span from limitLeft to limitRight.
        Assert.Equal((0f, 0f), Span(9));
        var (left, right) = Span(10);
        Assert.InRange(left, -1f, -0.99f);
        Assert.InRange(right, 0.99f, 1f);
        Assert.Equal((0f, 0f), Span(20));
    }

    [Fact]
    public void PooledObjectsReturnWhenDoneAndAreHandedOutAgain()
    {
        Build();
        gm.CreateTextMesh(Vector3.zero, 5);
        var text = Pool<TextMeshController>("textMeshControl").Single();
        // The text shows the amount with a plus sign, rises to a height between 3 and 4 by half a
        // second, and is switched off by 1.1 seconds.
        Assert.Equal("+5", text.GetComponent<TextMesh>().text);
        Engine.RunSeconds(0.5f);
        Assert.InRange(text.transform.position.y, 3f, 4f);
        Engine.RunSeconds(0.6f);
        Assert.False(text.gameObject.activeSelf);
        gm.CreateTextMesh(Vector3.zero, 7);
        // The next request reuses the switched-off text instead of adding to the pool.
        Assert.Same(text, Pool<TextMeshController>("textMeshControl").Single());
        Assert.Equal("+7", text.GetComponent<TextMesh>().text);

        gm.CreateFadingStair(Vector3.zero);
        var fading = Pool<FadingStairController>("listFadingStairControl").Single();
        var material = fading.GetComponent<Renderer>().material;
        Engine.RunSeconds(0.5f);
        // Halfway through, the fading stair has grown to about scale 2 and its alpha is about 0.5.
        Assert.InRange(fading.transform.localScale.x, 1.9f, 2.1f);
        Assert.InRange(material.color.a, 0.45f, 0.55f);
        gm.CreateFadingStair(Vector3.one);   // a second copy fades from full colour on its own material
        var second = Pool<FadingStairController>("listFadingStairControl")[1].GetComponent<Renderer>().material;
        Engine.Frame();
        Assert.InRange(second.color.a, 0.95f, 1f);
        // The first stair's alpha keeps falling while the second starts near full, which shows
        // each copy fades its own material.
        Assert.InRange(material.color.a, 0.4f, 0.5f);
        Engine.RunSeconds(0.6f);
        Assert.False(fading.gameObject.activeSelf);
        Assert.Equal(0f, material.color.a);
        gm.CreateFadingStair(Vector3.zero);
        Assert.Same(fading, Pool<FadingStairController>("listFadingStairControl")[0]);
        // A reused fading stair starts again from scale 1 rather than keeping its grown scale.
        Assert.InRange(fading.transform.localScale.x, 1f, 1.1f);

        var stair = Stairs().Last();
        stair.FillObstacles();
        // FillObstacles fills every free position, giving 5 children.
        Assert.Equal(5, Placed(stair));
        int count = Pool<StairController>("listStairControl").Count;
        stair.gameObject.SetActive(false);
        gm.CreateNextStair();
        // A switched-off stair is taken back from the pool instead of a new one being made, and it
        // is cleared and refilled with one item and at most one obstacle.
        Assert.Equal(count, Pool<StairController>("listStairControl").Count);
        Assert.True(stair.gameObject.activeSelf);
        Assert.Single(On<ItemController>(stair));
        Assert.InRange(Placed(stair), 1, 2);
    }

    [Theory]
    [InlineData(MysteryBoxEventType.Destroy_All_Obstacles)]
    [InlineData(MysteryBoxEventType.Collect_All_Coins)]
    [InlineData(MysteryBoxEventType.Fill_Coin)]
    [InlineData(MysteryBoxEventType.Fill_Obstacle)]
    [InlineData(MysteryBoxEventType.Maximum_Player_Speed)]
    [InlineData(MysteryBoxEventType.Fix_Item_Position)]
    public void MysteryBoxEventDoesItsWork(MysteryBoxEventType type)
    {
        // A coin chance of 0.5 leaves the prepared stairs with several coins and still some
        // obstacles, so each event has something to act on.
        Build(new ItemData { itemType = ItemType.Coin, frequency = 0.5f });
        Set("mysteryBoxEventData", new[] { new EventData { eventType = type, frequency = 1 } });
        int coins = Active<ItemController>("listCoinControl").Count, obstacles = Active<ObstacleController>("listObstacleControl").Count;
        Assert.True(coins > 1 && obstacles > 0);
        // Farther than the two stair depths ahead of the player that filling obstacles skips.
        var far = Stairs().Where(s => s.transform.position.z > 2.5f).ToList();
        gm.HandleMysteryBoxEvents();
        // Three seconds is enough for the event's effects to finish before the checks.
        Engine.RunSeconds(3f);
        switch (type)
        {
            case MysteryBoxEventType.Destroy_All_Obstacles:
                Assert.Empty(Active<ObstacleController>("listObstacleControl"));
                // One cube explosion is pooled for each destroyed obstacle, and one coin explosion
                // for each collected coin.
                Assert.Equal(obstacles, Pool<ParticleSystem>("listCubeExplode").Count);
                break;
            case MysteryBoxEventType.Collect_All_Coins:
                Assert.Empty(Active<ItemController>("listCoinControl"));
                Assert.Equal(coins, Pool<ParticleSystem>("listCoinExplode").Count);
                break;
            case MysteryBoxEventType.Fill_Coin:
            case MysteryBoxEventType.Fill_Obstacle:
                // Fill_Coin fills the far stairs with coins and leaves the obstacles alone;
                // Fill_Obstacle adds obstacles and no coins.
                Assert.All(far, s => Assert.Equal(5, Placed(s)));
                bool coin = type == MysteryBoxEventType.Fill_Coin;
                Assert.Equal(coin, Active<ObstacleController>("listObstacleControl").Count == obstacles);
                Assert.Equal(coin, Active<ItemController>("listCoinControl").Count > coins);
                break;
            case MysteryBoxEventType.Maximum_Player_Speed:
                // The speed event drives movingPoints all the way down to minMovingPoints.
                Assert.Equal(player.minMovingPoints, player.movingPoints);
                break;
            case MysteryBoxEventType.Fix_Item_Position:
                bool Aligned(string pool) => Active<ItemController>(pool).Where(i => i.transform.position.z > 1.5f)
                    .Select(i => i.transform.localPosition).Distinct().Count() == 1;
                // XOR requires exactly one of the two item pools to have all its items lined up at
                // a single local position.
                Assert.True(Aligned("listCoinControl") ^ Aligned("listBonusScoreControl"));
                break;
        }
    }

    [Fact]
    public void FillingAStairUsesTheSpotsItsObjectsHoldNow()
    {
        Build(new ItemData { itemType = ItemType.Coin, frequency = 1 });
        // These stairs are past the start, hold one item, and still have free positions to fill.
        var stairs = Stairs().Where(s => s.transform.position.z > 1.5f && On<ItemController>(s).Count == 1 && Placed(s) < 5).ToList();
        // Exploding the obstacles frees their positions, and FillCoins must then count those
        // positions as free to reach 5.
        foreach (var obstacle in On<ObstacleController>(stairs[0])) obstacle.Explode();
        stairs[0].FillCoins();
        Assert.Equal(5, Placed(stairs[0]));

        var coin = On<ItemController>(stairs[1]).Single();
        var taken = On<Transform>(stairs[1]).Select(t => t.localPosition).ToList();
        var free = Enum.GetValues<StairPosition>().First(p => !taken.Contains(StairController.LocalPosition(p)));
        // The coin is sent to a free position before filling. FillObstacles must leave the coin's
        // new position empty, so after the move the five objects stand at five distinct x
        // positions.
        coin.MoveToPosition(1, free);
        stairs[1].FillObstacles();
        Engine.RunSeconds(3);
        Assert.Equal(5, On<Transform>(stairs[1]).Select(t => Math.Round(t.localPosition.x * 2)).Distinct().Count());
    }

    [Fact]
    public void LoadedScreenshotReadsThePngInTheDataFolder()
    {
        Build();
        string path = services.ShareManager.ScreenshotFilePath;
        // The screenshot path lies directly in the engine's data folder.
        Assert.Equal(DataPath, Path.GetDirectoryName(path));
        Directory.CreateDirectory(DataPath);
        File.WriteAllBytes(path, new Texture2D(3, 2).EncodeToPNG());
        // A 3 by 2 PNG written there is read back at its own size by LoadedScrenshot.
        var tex = gm.LoadedScrenshot();
        Assert.Equal((3, 2), (tex.width, tex.height));
    }
}
