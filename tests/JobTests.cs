/*
 * Exercises the game's scenes through a scripted harness: each test resets stored preferences and
 * loads a scene, then advances time with Engine.Frame or Game.Run commands. It then checks
 * objects, PlayerPrefs and the text that Game.Run returns for entries such as clip, sound, ad,
 * music and url. State shared between tests lives in PlayerPrefs, the static Advertisement.result,
 * Screen.height and the random seed. Load resets most of these, and the assembly attribute keeps
 * the tests from running side by side. Find, Tagged, Until and Overlap are the helpers the tests
 * use to locate objects, wait on a condition and compare sprite bounds.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test for each thing the game does, on the example's scenes, then the rules those rest on.
/// </summary>
public class JobTests {

    /// <summary>
    /// Clears every stored preference so earlier purchases, highscores and settings cannot carry
    /// over. The default playedBefore of true makes a later Play press skip the tutorial. The ad
    /// result is forced to Finished, and 10 frames run before the Player component is returned.
    /// </summary>
    private static PlayerScript Load(bool playedBefore = true) {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("hasPlayedBefore", playedBefore ? 1 : 0);
        Advertisement.result = ShowResult.Finished;
        // A fixed seed makes generated layouts repeat between runs, so loops that wait for a
        // particular layout behave the same each time.
        UnityEngine.Random.InitState(1);
        Game.Start("GameScene");
        Game.Run("frames 10");
        return Find<PlayerScript>("Player");
    }

    /// <summary>
    /// Because Load marks the game as played before, pressing Play here skips the tutorial and
    /// hands control to the player at once.
    /// </summary>
    private static PlayerScript Play() {
        PlayerScript player = Load();
        Game.Run("press Play");
        return player;
    }

    /// <summary>
    /// GameObject.Find returns null for a missing or inactive object, so this throws rather than
    /// returning null.
    /// </summary>
    private static T Find<T>(string name) {
        return GameObject.Find(name).GetComponent<T>();
    }

    /// <summary>
    /// The condition is checked before each frame, so no frame runs if it already holds. Reaching
    /// 5000 frames does not fail; the assertions that follow catch a condition that never came
    /// true.
    /// </summary>
    private static void Until(Func<bool> done) {
        for (int i = 0; i < 5000 && !done(); i++) {
            Engine.Frame();
        }
    }

    /// <summary>
    /// Strict axis-aligned test on sprite bounds: edges that only touch, such as p.max.x ==
    /// q.min.x, do not count as overlapping.
    /// </summary>
    private static bool Overlap(GameObject a, GameObject b) {
        Bounds p = a.GetComponent<SpriteRenderer>().bounds, q = b.GetComponent<SpriteRenderer>().bounds;
        return p.min.x < q.max.x && q.min.x < p.max.x && p.min.y < q.max.y && q.min.y < p.max.y;
    }

    /// <summary>
    /// FindGameObjectsWithTag returns only active objects, so a deactivated, collected cube drops
    /// out of the result.
    /// </summary>
    private static GameObject[] Tagged(string tag) {
        return GameObject.FindGameObjectsWithTag(tag);
    }

    [Fact]
    public void LogoClipEndLoadsGameScene() {
        // This test sets the pref without Load, so nothing is cleared before LogoScene starts.
        PlayerPrefs.SetInt("hasPlayedBefore", 1);
        Game.Start("LogoScene");
        Assert.Contains("clip LogoAnimation", Game.Run("frames 1"));
        Game.Run("frames 101");
        Assert.Null(GameObject.Find("Logo"));
        Game.Run("press Play");
        Assert.False(Find<PlayerScript>("Player").manual);
    }

    [Fact]
    public void MenuCubeSteersAroundObstaclesAndSegmentsRecycle() {
        PlayerScript player = Load();
        Assert.All(Tagged("ObstacleTag"), o => Assert.True(o.transform.position.y >= 26));
        // Starts at 5 and keeps the smallest x seen; ending below 4 shows the cube moved sideways
        // on its own.
        float left = 5;
        for (int i = 0; i < 1500; i++) {
            Engine.Frame();
            Assert.DoesNotContain(Tagged("ObstacleTag"), o => o.GetComponent<SpriteRenderer>().sortingLayerName == "ObstaclesBack" && Overlap(o, player.gameObject));
            left = Math.Min(left, player.transform.position.x);
        }
        Assert.True(left < 4);
        // Level1 sitting above 26 shows the first segment was moved up ahead of the cube.
        Assert.True(GameObject.Find("Level1").transform.position.y > 26);
        Assert.All(Tagged("ObstacleTag").Where(o => o.transform.position.y < player.transform.position.y - 2), o => Assert.Equal("ObstaclesFront", o.GetComponent<SpriteRenderer>().sortingLayerName));
        // Camera y equals player y − 1 + orthographicSize, so the view's bottom edge, camera y −
        // size, is exactly one unit below the cube.
        Assert.Equal(player.transform.position.y - 1 + Camera.main.orthographicSize, Camera.main.transform.position.y, 3);
    }

    [Fact]
    public void PlayShowsTheTutorialOnlyTheFirstTime() {
        PlayerScript player = Load(false);
        // The first Play also stores hasPlayedBefore = 1, and manual stays false until the 150
        // tutorial frames pass.
        Assert.Contains("clip HowToPlayAnimation", Game.Run("press Play"));
        Assert.Equal(1, PlayerPrefs.GetInt("hasPlayedBefore"));
        Assert.False(player.manual);
        Game.Run("frames 150");
        Assert.True(player.manual);
        player = Load();
        Assert.DoesNotContain("HowToPlay", Game.Run("press Play"));
        Assert.True(player.manual);
    }

    [Fact]
    public void ArrowsAndTouchesSteerInsideTheWidth() {
        PlayerScript player = Play();
        Assert.Equal("0", player.distanceText.text);
        // Holding left for 100 frames leaves x at 0 and the right-side touch leaves it at 10, so
        // the cube is held inside 0..10.
        Game.Run("left 100");
        Assert.Equal(0, player.transform.position.x, 3);
        Game.Run("touch 900 100");
        Assert.Equal(10, player.transform.position.x, 3);
        Assert.Equal("2", player.distanceText.text);
        // With speed = 0.75 × distance + 5, a distance of 2 gives 6.5, above 6.
        Assert.True(player.speed > 6);
    }

    [Fact]
    public void PlaySegmentGetsGoldenCubesThatCount() {
        PlayerScript player = Play();
        // Waiting past y = 28 gets the cube beyond the start of the menu segment, which begins at
        // y ≥ 26, into a segment built during play.
        Until(() => player.transform.position.y > 28);
        GameObject[] cubes = Tagged("GoldenCubeTag");
        Assert.InRange(cubes.Length, 3, 4);
        Assert.DoesNotContain(cubes, c => Tagged("ObstacleTag").Any(o => Overlap(o, c)));
        Assert.Contains(Tagged("ObstacleTag"), o => o.GetComponent<SpriteRenderer>().sortingLayerName == "ObstaclesTop");
        // Moving a cube onto the player collects it on the next frame: a sound plays, the cube is
        // deactivated and the counter reads x1.
        cubes[0].transform.position = player.transform.position;
        Assert.Contains("sound goldenCubeSound", Game.Run("frames 1"));
        Assert.False(cubes[0].activeSelf);
        Assert.Equal("x1", player.nrOfGoldenCubesText.text);
        player.multiplier = true;
        cubes[1].transform.position = player.transform.position;
        // This cube is placed three units below the player, and it must end up on the
        // GoldenCubesFront layer.
        cubes[2].transform.position = player.transform.position - new Vector3(0, 3);
        Game.Run("frames 1");
        Assert.Equal("x3", player.nrOfGoldenCubesText.text);
        Assert.Equal(3, PlayerPrefs.GetInt("numberOfGoldenCubes"));
        Assert.Equal("GoldenCubesFront", cubes[2].GetComponent<SpriteRenderer>().sortingLayerName);
    }

    [Fact]
    public void PowerUpOfAnUnlockedKindPlaysItsLevelsClip() {
        PlayerScript player = Play();
        // Invisibility keeps an obstacle from ending the run while Level2 is re-initialised.
        player.invisibility = true;
        // Magnet level 2 is stored, so a magnet power-up is unlocked and its pickup plays the
        // Magnet2 clip.
        PlayerPrefs.SetInt("magnet", 2);
        LevelScript level1 = Find<LevelScript>("Level1"), level2 = Find<LevelScript>("Level2");
        // Re-initialises Level2 each frame until it holds a power-up cube, bounded by Until's 5000
        // frames.
        Until(() => {
            level2.initLevel();
            return level2.HasPowerUpCube();
        });
        GameObject cube = Tagged("MagnetCubeTag").Single();
        Assert.DoesNotContain(Tagged("ObstacleTag").Concat(Tagged("GoldenCubeTag")), o => Overlap(o, cube));
        // Forty re-inits with frames between them must all leave the level without a power-up
        // cube.
        void NeverGetsOne(LevelScript level) {
            for (int i = 0; i < 40; i++) {
                level.initLevel();
                Engine.Frame();
                Assert.False(level.HasPowerUpCube());
            }
        }
        NeverGetsOne(level1);
        cube.transform.position = player.transform.position;
        string screen = Game.Run("frames 1");
        Assert.Contains("clip Magnet2", screen);
        Assert.Contains("sound powerUpSound", screen);
        NeverGetsOne(level2);
        GameObject golden = Tagged("GoldenCubeTag")[0];
        // Placed 4 right and 3 up, outside the player's reach, this golden cube must still be
        // collected within 50 frames after the magnet pickup.
        golden.transform.position = player.transform.position + new Vector3(4, 3);
        Game.Run("frames 50");
        Assert.False(golden.activeSelf);
    }

    [Fact]
    public void CrashShowsGameOverShakesAndDesaturates() {
        PlayerScript player = Play();
        PlayerPrefs.SetInt("highscore", 100);
        Assert.Null(Engine.blit);
        float before;
        // The do-while records y before each frame, so before holds the position from just ahead
        // of the crash frame.
        do {
            before = player.transform.position.y;
            Engine.Frame();
        } while (player.alive);
        // On the crash frame the cube moves only 0.6 × 0.02 × speed, e.g. 0.072 units at speed 6.
        Assert.Equal(before + 0.6 * 0.02 * player.speed, player.transform.position.y, 3);
        Assert.Contains("sound impactSound", Engine.log);
        Assert.Contains("clip TimerAnimation", Engine.log);
        Transform camera = Camera.main.transform;
        Game.Run("frames 20");
        // Twenty frames after the crash the camera x is away from 6, which shows shaking.
        Assert.NotEqual(6, camera.position.x);
        Game.Run("frames 40");
        // By 60 frames the shake has ended, and the camera stays still over the next 5.
        Vector3 held = camera.position;
        Game.Run("frames 5");
        Assert.Equal(held, camera.position);
        Assert.Equal(((int) player.GetDistance()).ToString(), Find<Text>("DistanceGameOver").text);
        Assert.Equal("100", Find<Text>("BestGameOver").text);
        Assert.True(Find<RenderImage>("MainCamera").enabled);
        // The blit material's _Saturation follows UI_Manager.saturationAmount, and both end at 0,
        // fully desaturated.
        Assert.Equal(Find<UI_Manager>("Canvas").saturationAmount, Engine.blit.GetFloat("_Saturation"));
        Assert.Equal(0, Engine.blit.GetFloat("_Saturation"));
        // Making the highscore equal the distance and rebuilding the panel switches from BestPanel
        // to NewBest.
        PlayerPrefs.SetInt("highscore", (int) player.GetDistance());
        Find<UI_Manager>("Canvas").SetGameOverPanel();
        Assert.NotNull(GameObject.Find("NewBest"));
        Assert.Null(GameObject.Find("BestPanel"));
    }

    [Fact]
    public void FinishedAdRevivesOnceAndSkippedAdDoesNothing() {
        PlayerScript player = Play();
        Until(() => !player.alive);
        Game.Run("frames 60");
        // A skipped ad leaves the cube dead; only a Finished result revives it.
        Advertisement.result = ShowResult.Skipped;
        Game.Run("press Continue");
        Assert.False(player.alive);
        Advertisement.result = ShowResult.Finished;
        player.magnet = true;
        string screen = Game.Run("press Continue");
        Assert.Contains("ad rewardedVideo", screen);
        Assert.Contains("clip ReviveAnimation", screen);
        Assert.True(player.alive);
        // Reviving also ends the magnet power-up and deactivates the player's second child.
        Assert.False(player.magnet);
        Assert.False(player.transform.GetChild(1).gameObject.activeSelf);
        // Clearing the log isolates the second death, which must not start TimerAnimation again;
        // the camera still shakes.
        Engine.log.Clear();
        Until(() => !player.alive);
        Assert.DoesNotContain("clip TimerAnimation", Engine.log);
        Game.Run("frames 20");
        Assert.NotEqual(6, Camera.main.transform.position.x);
    }

    [Fact]
    public void PauseFreezesTheCubeAndItsClipUntilResume() {
        PlayerScript player = Play();
        // Starting Magnet1 turns magnet on, and it must stay on through 300 paused frames.
        player.GetComponent<Animation>().Play("Magnet1");
        float x = player.transform.position.x;
        Game.Run("press Pause");
        Assert.True(player.paused);
        Assert.Equal(x, player.transform.position.x);
        float y = player.transform.position.y;
        Game.Run("frames 300");
        Assert.Equal(y, player.transform.position.y);
        Assert.True(player.magnet);
        Game.Run("press Resume");
        Game.Run("frames 10");
        Assert.False(player.paused);
        // Leaving the app pauses the game again without a button press.
        Game.Run("away");
        Assert.True(player.paused);
    }

    [Fact]
    public void RestartPlaysItsIntroOnceAndHomeDoesNot() {
        PlayerScript player = Play();
        Until(() => !player.alive);
        Game.Run("frames 60");
        Game.Run("press Restart");
        Assert.Contains("clip RestartIntroAnimation", Game.Run("frames 60"));
        // The flag is cleared after the intro plays, so it plays only once.
        Assert.False(Find<SceneManagerScript>("SceneManager").playRestartAnimation);
        // Restart reloads the scene, so the old PlayerScript reference is stale.
        player = Find<PlayerScript>("Player");
        Assert.True(player.manual);
        Until(() => !player.alive);
        Game.Run("frames 60");
        Game.Run("press Home");
        Assert.DoesNotContain("RestartIntroAnimation", Game.Run("frames 20"));
        Assert.False(Find<PlayerScript>("Player").manual);
    }

    [Fact]
    public void SettingsSwitchSoundsAndMusicAndReset() {
        Load();
        PlayerPrefs.SetInt("highscore", 7);
        Game.Run("press Settings");
        Game.Run("press Sounds");
        string screen = Game.Run("press Music");
        Assert.Contains("music off", screen);
        Assert.Contains("[Sounds dim] [Music dim]", screen);
        // With sounds off, pressing Music plays no button sound.
        Assert.DoesNotContain("sound buttonSound", screen);
        screen = Game.Run("press Reset");
        Assert.Contains("music on", screen);
        Assert.Contains("[Sounds] [Music]", screen);
        Assert.Contains("sound buttonSound", screen);
        Assert.Equal(0, PlayerPrefs.GetInt("highscore"));
    }

    [Fact]
    public void StoreSellsLevelsUpToTheCap() {
        Load();
        PlayerPrefs.SetInt("numberOfGoldenCubes", 350);
        PlayerPrefs.SetInt("magnet", 1);
        PlayerPrefs.SetInt("boost", 5);
        // Each level fills 129 of the bar: level 1 shows 129 with price x200.
        Assert.Contains("StoreCubes \"x350\" [Magnet] MagnetBar 129 MagnetPrice \"x200\"", Game.Run("press Store"));
        string screen = Game.Run("press Magnet");
        // Buying level 2 costs 200 (350 → 150), so the bar shows 258 = 2 × 129 and the price
        // becomes x300.
        Assert.Contains("StoreCubes \"x150\" [Magnet] MagnetBar 258 MagnetPrice \"x300\"", screen);
        Assert.Contains("sound storeSound1", screen);
        // 150 cubes cannot pay 300, so this press plays the refusal sound and the level stays 2.
        Assert.Contains("sound storeSound2", Game.Run("press Magnet"));
        Assert.Equal(2, PlayerPrefs.GetInt("magnet"));
        PlayerPrefs.SetInt("numberOfGoldenCubes", 1000);
        screen = Game.Run("press Boost");
        Assert.Contains("sound storeSound2", screen);
        // Boost at level 5 is capped: the bar is full at 645 = 5 × 129, and the 1000 cubes are not
        // spent.
        Assert.Contains("[Boost] BoostBar 645 [Invisibility]", screen);
        Assert.Equal(1000, PlayerPrefs.GetInt("numberOfGoldenCubes"));
    }

    [Fact]
    public void RateOpensTheStorePage() {
        Load();
        Assert.Contains("url market://details?id=com.example.cube", Game.Run("press Rate"));
    }

    [Fact]
    public void OneSceneManagerMutesTheMusicAndShowsAnAdEveryFifthStart() {
        Load();
        // Object.Destroy takes effect at the end of the frame, hence the Engine.Frame before the
        // scene loads.
        UnityEngine.Object.Destroy(GameObject.Find("SceneManager"));
        Engine.Frame();
        PlayerPrefs.SetInt("music", 0);
        int ads = 0;
        for (int i = 0; i < 5; i++) {
            Engine.LoadScene("GameScene");
            // Splitting on "ad video" yields one more piece than there are occurrences.
            ads += Game.Run("frames 1").Split("ad video").Length - 1;
        }
        Assert.Equal(1, ads);
        // Five loads must still leave exactly one SceneManager, with its music source disabled
        // because music is 0.
        Assert.Single(Engine.Scene(), o => o.name == "SceneManager");
        Assert.False(Find<AudioSource>("SceneManager").enabled);
    }

    [Fact]
    public void ViewIsTwelveUnitsWideOnAnyScreen() {
        Screen.height = 2400;
        try {
            Load();
            // At 1080 × 2400 the view width is 2 × size × 1080 / 2400, about 12.03 units.
            Assert.Equal(12.03, 2 * Camera.main.orthographicSize * 1080 / 2400, 2);
            // Menu spacing 230 − 173 × 2400 / 1080 gives about −154.44.
            Assert.Equal(230 - 173 * 2400f / 1080, Find<VerticalLayoutGroup>("Menu").spacing, 3);
        }
        finally {
            Screen.height = 1920;
        }
    }

    /// <summary>
    /// Each row gives the expected x followed by obstacle columns. One obstacle at 6 sends the cube
    /// to 3, one at 4 sends it to 7, and obstacles at 1, 3, 5, 7 and 9 send it to 10.
    /// </summary>
    [Theory]
    [InlineData(3, 6)]
    [InlineData(7, 4)]
    [InlineData(10, 1, 3, 5, 7, 9)]
    public void AutoSteerTakesTheNearestFreeColumns(int targetX, params int[] obstacleXs) {
        PlayerScript player = Load();
        foreach (int x in obstacleXs) {
            // Clones an existing obstacle 3.5 units ahead of the cube in each listed column.
            GameObject.Instantiate(Tagged("ObstacleTag")[0]).transform.position = new Vector3(x, player.transform.position.y + 3.5f);
        }
        Game.Run("frames 60");
        Assert.Equal(targetX, player.transform.position.x, 0.1);
    }

    [Fact]
    public void SpeedRampsFromFiveToNine() {
        PlayerScript player = Play();
        player.invisibility = true;
        Until(() => player.GetDistance() > 1);
        Assert.Equal(0.75 * player.GetDistance() + 5, player.speed, 3);
        Until(() => player.GetDistance() > 50);
        // The ramp 0.75 × distance + 5 reaches 9 near distance 5.33, and the speed is held at 9
        // from then on.
        Assert.Equal(9, player.speed);
    }

    [Fact]
    public void CrashIsSkippedUnderBoostInvisibilityTopLayerAndRevive() {
        PlayerScript player = Play();
        GameObject obstacle = Tagged("ObstacleTag")[0];
        SpriteRenderer sprite = obstacle.GetComponent<SpriteRenderer>();
        foreach (string skip in new[] { "boost", "invisibility", "playingReviveAnimation", "top", "none" }) {
            // Where GetField finds no public field of that name, ?. skips the assignment. Only the
            // sorting layer then decides "top", and "none" leaves the crash check unchanged.
            typeof(PlayerScript).GetField(skip)?.SetValue(player, true);
            sprite.sortingLayerName = skip == "top" ? "ObstaclesTop" : "ObstaclesBack";
            obstacle.transform.position = player.transform.position;
            Engine.Frame();
            Assert.Equal(skip != "none", player.alive);
            typeof(PlayerScript).GetField(skip)?.SetValue(player, false);
            // Moving the obstacle 100 units up and stepping a frame clears the contact before the
            // next case.
            obstacle.transform.position += new Vector3(0, 100);
            Engine.Frame();
        }
    }

}
