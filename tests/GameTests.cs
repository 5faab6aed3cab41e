/*
 * Drives the built player end to end: each test builds a script of typed commands (wait, show,
 * call, touch, swipe, land, leave), runs it through Play.Run in a new process with a fresh data
 * folder unless one is given, and checks what was printed. Play.Shown cuts out the text printed
 * after the n-th show command, so checks about one moment read only that snapshot, while checks on
 * sounds, ads and log lines search the whole output. Tests that hand the same data folder to two
 * runs check what the game keeps between starts; Menu and Round are the shared prefixes that reach
 * the main menu and a started round.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>One short test for each thing the game does, through the player's scenes.</summary>
public class GameTests
{
    /// <summary>
    /// Waits past the three-second splash checked in SplashLoadsTheGameAfterThreeSeconds, so the
    /// commands after it run in the game scene's main menu.
    /// </summary>
    const string Menu = "wait 3.1\n";
    /// <summary>
    /// Starts a round from the menu, sends land and waits 0.4 seconds; each test appends its own
    /// commands after this prefix.
    /// </summary>
    const string Round = Menu + "call UIMainMenu.Play\nland\nwait 0.4\n";

    [Fact]
    public void SplashLoadsTheGameAfterThreeSeconds()
    {
        // The two snapshots fall 2.9 and 3.1 seconds after start, on either side of the switch
        // from the start scene to the game scene.
        string output = Play.Run("wait 2.9\nshow\nwait 0.2\nshow");
        Assert.StartsWith("scene: start", Play.Shown(output, 0));
        Assert.StartsWith("scene: game", Play.Shown(output, 1));
    }

    [Fact]
    public void MainMenuNameAvatarAndRandomToggleAreKept()
    {
        string data = Play.NewData();
        // PlayRandom flips the toggle from random_no to random_yes between the two snapshots of
        // the first run.
        string first = Play.Run(Menu + "show\ncall UIMainMenu.PlayRandom\nshow", data);
        Assert.Contains("MainMenu/Name: text \"Мистер\\nВхо\"", Play.Shown(first, 0));
        Assert.Contains("MainMenu/Avatar: image default_avatar 100x100", Play.Shown(first, 0));
        Assert.Contains("RandomCharacter: image random_no", Play.Shown(first, 0));
        Assert.Contains("RandomCharacter: image random_yes", Play.Shown(first, 1));
        // Byte 19 of a PNG is the low byte of the big-endian width in the IHDR chunk (8-byte
        // signature, 4-byte length and 4-byte type put the width at bytes 16 to 19), so 100 means
        // the saved avatar is 100 pixels wide.
        Assert.Equal(100, File.ReadAllBytes(Path.Combine(data, "avatar.png"))[19]);

        // A second start on the same folder now shows the avatar as a sprite rather than
        // default_avatar, and the random toggle is still on.
        string second = Play.Shown(Play.Run(Menu + "show", data), 0);
        Assert.Contains("MainMenu/Avatar: image sprite 100x100", second);
        Assert.Contains("RandomCharacter: image random_yes", second);
    }

    /// <summary>
    /// Collects one coordinate of every collider printed under path; axis 0, 1 or 2 picks x, y or z
    /// from the triple. The invariant culture keeps '.' as the decimal point on any machine, so
    /// "Earth/Hitbox: collider at (0.00, 0.00, -3.00)" with axis 2 gives -3.
    /// </summary>
    static float[] Positions(string shown, string path, int axis)
    {
        return Regex.Matches(shown, Regex.Escape(path) + @": collider at \(([-\d.]+), ([-\d.]+), ([-\d.]+)\)")
            .Select(m => float.Parse(m.Groups[axis + 1].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
    }

    [Fact]
    public void RoundSpawnsCharacterPlanetAndBlocksThatTurnAfterTwoSeconds()
    {
        string output = Play.Run(Round + "show\nwait 3\nshow");
        string start = Play.Shown(output, 0), later = Play.Shown(output, 1);
        Assert.Contains("object bebe_game(Clone)", start);
        Assert.Contains("object planet(Clone)", start);
        Assert.Contains("PlayMenu/Score: text \"0\"", start);
        Assert.Contains("PlayMenu/Crystals: text \"0\"", start);
        Assert.Matches(@"Camera: at \(0\.00, [1-4]\.\d\d, -[1-6]\.\d\d\), looking at \(0\.00, 1\.00, 0\.00\)", start);
        // At the start every hitbox lies at x = 0 and y = 0, with more than 20 of them in a
        // straight run along z.
        Assert.All(Positions(start, "Earth/Hitbox", 0).Concat(Positions(start, "Earth/Hitbox", 1)), v => Assert.Equal(0, v));
        Assert.True(Positions(start, "Earth/Hitbox", 2).Length > 20);
        // Three seconds later none is below z = -3 and at least one has left the x = 0, y = 0
        // line, which is how the turn shows in the output.
        Assert.All(Positions(later, "Earth/Hitbox", 2), z => Assert.True(z >= -3));
        Assert.Contains(Positions(later, "Earth/Hitbox", 0).Concat(Positions(later, "Earth/Hitbox", 1)), v => v != 0);
    }

    [Fact]
    public void RandomCharacterPicksAmongOwnedOnes()
    {
        string data = Play.NewData();
        File.WriteAllText(Path.Combine(data, "playerprefs.json"), "{\"user_default_personage_fox\": 1, \"user_default_random_char\": 1}");
        // Eight rounds, each shown, ended by FailTrigger and left for the menu; with fox owned and
        // random on, both bebe and fox must appear among them and the unowned panda never.
        string rounds = string.Concat(Enumerable.Repeat("call UIMainMenu.Play\nshow\ntouch FailTrigger\ncall UIGameOver.ToMenu\n", 8));
        string output = Play.Run(Menu + rounds, data);
        Assert.Contains("object bebe_game(Clone)", output);
        Assert.Contains("object fox_game(Clone)", output);
        Assert.DoesNotContain("panda_game", output);
    }

    [Fact]
    public void SwipesMoveJumpTwiceAndWaitForTheStart()
    {
        string output = Play.Run(Menu + "call UIMainMenu.Play\nland\nswipe right\nwait 0.4\nswipe right\nwait 1\nshow\nswipe up\nswipe up\nswipe up\nshow");
        // Two right swipes give one FlySide, and x ends at about 1 (0.99 is allowed for rounding),
        // so the second swipe does not move the character further.
        Assert.Single(Regex.Matches(output, "sound: FlySide"));
        Assert.Matches(@"animation dodge_right, at \((0\.99|1\.00), 1\.00", Play.Shown(output, 0));
        // Of three up swipes only two play FlyUp.
        Assert.Equal(2, Regex.Matches(output, "sound: FlyUp").Count);
        Assert.Contains("animation jump", Play.Shown(output, 1));
    }

    [Fact]
    public void CoinPickPlaysAndScores()
    {
        string output = Play.Run(Round + "touch CoinTrigger\nshow");
        Assert.Contains("sound: PickUp", output);
        Assert.Contains("animation coin_pick", Play.Shown(output, 0));
        Assert.Contains("PlayMenu/Score: text \"1\"", Play.Shown(output, 0));
    }

    [Fact]
    public void HitAndFallEndTheRoundAndBestIsKeptOnlyWhenHigher()
    {
        // Two coins then a hit give score 2 and best "0 (+2)". In the second round one coin is
        // taken and leave is sent; 2.9 seconds later the play menu is still up, 3.1 seconds later
        // the round has ended by a fall and the best stays 2, not 1.
        string output = Play.Run(Round + "touch CoinTrigger\ntouch CoinTrigger\ntouch FailTrigger\nshow\n"
            + "call UIGameOver.ToMenu\ncall UIMainMenu.Play\nland\nwait 0.4\ntouch CoinTrigger\nleave\nwait 2.9\nshow\nwait 0.2\nshow");
        string hit = Play.Shown(output, 0);
        Assert.Contains("GameOver/Score: text \"2\"", hit);
        Assert.Contains("GameOver/Best: text \"0 (+2)\"", hit);
        // Once the round ends, the snapshot lists no objects or colliders.
        Assert.DoesNotContain("object", hit);
        Assert.DoesNotContain("collider", hit);
        Assert.Contains("PlayMenu", Play.Shown(output, 1));
        Assert.Contains("log: Fail by Fall", output);
        Assert.Contains("GameOver/Best: text \"2\"", Play.Shown(output, 2));
    }

    [Fact]
    public void PauseStopsTimeAndKeepsTheLane()
    {
        string output = Play.Run(Round + "swipe right\ncall UIPlayMenu.Pause\nshow\nswipe left\nwait 2\nshow\ncall UIPlayMenu.Pause\nwait 1\nshow");
        string paused = Play.Shown(output, 0);
        Assert.Contains("PausePanel/Title", paused);
        // Takes the "(x, y, z)" text of the character's first animation line while paused; the
        // left swipe and two seconds of waiting must leave that same text in the second snapshot.
        string position = Regex.Match(paused, @"animation \w*, at \([^)]*\)").Value.Split(", at ")[1];
        Assert.Contains(position, Play.Shown(output, 1));
        Assert.DoesNotContain("PausePanel", Play.Shown(output, 2));
        Assert.Matches(@"at \((0\.99|1\.00), 1\.00", Play.Shown(output, 2));
    }

    [Fact]
    public void GameOverGivesTheRewardedAdOverThirtyCoinsAndReturnsToMenu()
    {
        // Thirty-one coins a second apart pass the thirty-coin mark, so the game over shows a
        // rewarded video; with no ADS_RESULT setting the run prints it as Finished.
        string coins = string.Concat(Enumerable.Repeat("touch CoinTrigger\nwait 1\n", 31));
        string output = Play.Run(Round + coins + "touch FailTrigger\ncall UIGameOver.ToMenu\nshow");
        Assert.Contains("ad: rewardedVideo shown, Finished", output);
        Assert.Contains("MainMenu/Name", Play.Shown(output, 0));
        // A round that ends with no coins shows no rewarded video.
        Assert.DoesNotContain("rewardedVideo", Play.Run(Round + "touch FailTrigger"));
    }

    [Fact]
    public void StoreWrapsSelectsAndBuysWithCrystals()
    {
        // Next false steps backwards, so from 1/4 the counter wraps to 4/4, whose real price is
        // 99; one more step lands on a card sold for 25 crystals.
        const string store = Menu + "call UIMainMenu.GoToStore\nwait 0.1\nshow\ncall Store.Next false\nshow\ncall Store.Next false\ncall Store.CrystalByu\nshow\n";
        string output = Play.Run(store + "call Store.CloseStore\nwait 0.1\nshow");
        Assert.Contains("Store/Counter: text \"1/4\"", Play.Shown(output, 0));
        Assert.Contains("Store/Selected: text", Play.Shown(output, 0));
        Assert.Contains("object bebe_store(Clone)", Play.Shown(output, 0));
        Assert.Contains("Store/Counter: text \"4/4\"", Play.Shown(output, 1));
        Assert.Contains("Store/RealBuy/Price: text \"99\"", Play.Shown(output, 1));
        Assert.Contains("Store/CrystalBuy/Price: text \"25\"", Play.Shown(output, 2));
        Assert.StartsWith("scene: game", Play.Shown(output, 3));

        // With 30 crystals the same script buys that card, so a Select button appears; after
        // selecting it 30 - 25 = 5 crystals remain and the next round spawns panda.
        string data = Play.WithCrystals(30);
        string rich = Play.Run(store + "call Store.Select\nshow\ncall Store.CloseStore\nwait 0.1\nshow\ncall UIMainMenu.Play\nshow", data);
        Assert.Contains("Store/Select: button", Play.Shown(rich, 2));
        Assert.Contains("Store/Selected", Play.Shown(rich, 3));
        Assert.Contains("Crystals: text \"5\"", Play.Shown(rich, 4));
        Assert.Contains("object panda_game(Clone)", Play.Shown(rich, 5));
    }

    [Fact]
    public void CallsWhoseButtonsAreOffAreRefusedAndChangeNothing()
    {
        string data = Play.WithCrystals(99);
        // Next true moves forward to a card sold by SocialBuy, then twice more to the card sold by
        // RealBuy; neither has a crystal button, so both CrystalByu calls are refused, the 99
        // crystals stay and bebe is still played.
        string store = Play.Run(Menu + "call UIMainMenu.GoToStore\nwait 0.1\ncall Store.Next true\ncall Store.CrystalByu\ncall Store.Select\nshow\n"
            + "call Store.Next true\ncall Store.Next true\ncall Store.CrystalByu\ncall Store.Select\nshow\ncall Store.CloseStore\nwait 0.1\nshow\ncall UIMainMenu.Play\nshow", data);
        Assert.Contains("refused: no button for Store.CrystalByu is active, enabled and interactable", store);
        Assert.Contains("Store/SocialBuy: button", Play.Shown(store, 0));
        Assert.Contains("Store/RealBuy: button", Play.Shown(store, 1));
        Assert.Contains("Crystals: text \"99\"", Play.Shown(store, 2));
        Assert.Contains("object bebe_game(Clone)", Play.Shown(store, 3));

        // The second Pour, four seconds after the first, is refused, and a method that is not
        // public is not called, so one watering of two is counted and the timer still runs down
        // from an hour.
        string tree = Play.Run(Menu + "call UIMainMenu.OpenTree\nwait 0.1\ncall TreeManager.Pour\nwait 4\ncall TreeManager.Pour\ncall TreeManager.OnRewardedVideoShaw\nshow", data);
        Assert.Contains("no public method TreeManager.OnRewardedVideoShaw", tree);
        Assert.Contains("Tree/Waterings: text \"1/2\"", Play.Shown(tree, 0));
        Assert.Contains("Tree/Timer: text \"0:59:5", Play.Shown(tree, 0));
    }

    [Fact]
    public void TreePoursLevelsUpAndUnlocksTheWait()
    {
        const string tree = Menu + "call UIMainMenu.OpenTree\nwait 0.1\n";
        // With no crystals, one pour gives a reward of one crystal, still too few for
        // CrystalUnlock; AdsUnlock clears the timer, and the next pour makes 2 of 2, so tree_0
        // becomes tree_1, whose counter starts again at 0/3.
        string output = Play.Run(tree + "show\ncall TreeManager.Pour\nshow\nwait 3.5\nshow\ncall TreeManager.CrystalUnlock\nshow\n"
            + "call TreeManager.AdsUnlock\nshow\ncall TreeManager.Pour\nwait 10\nshow", Play.WithCrystals(0));
        Assert.Contains("Tree/Waterings: text \"0/2\"", Play.Shown(output, 0));
        Assert.Contains("object tree_0(Clone)", Play.Shown(output, 0));
        Assert.Contains("Tree/Talk: text", Play.Shown(output, 0));
        Assert.Contains("Tree/Crystals: text \"1\"", Play.Shown(output, 1));
        Assert.Contains("Tree/Reward/Amount: text \"x1\"", Play.Shown(output, 1));
        Assert.Contains("Tree/Pour: button not interactable", Play.Shown(output, 1));
        Assert.Contains("Tree/Timer: text \"0:59:5", Play.Shown(output, 2));
        Assert.Contains("Tree/CrystalUnlock: button not interactable", Play.Shown(output, 2));
        Assert.Contains("Tree/Timer", Play.Shown(output, 3));
        Assert.Contains("Tree/Pour: button interactable", Play.Shown(output, 4));
        Assert.DoesNotContain("Timer", Play.Shown(output, 4));
        Assert.Contains("Tree/Waterings: text \"0/3\"", Play.Shown(output, 5));
        Assert.Contains("object tree_1(Clone)", Play.Shown(output, 5));
        Assert.Contains("Tree/Timer", Play.Shown(output, 5));

        // Starting from 30 crystals, a pour followed by a crystal unlock leaves 21 and makes Pour
        // usable again.
        string paid = Play.Run(tree + "call TreeManager.Pour\nwait 4\ncall TreeManager.CrystalUnlock\nshow", Play.WithCrystals(30));
        Assert.Contains("Tree/Pour: button interactable", Play.Shown(paid, 0));
        Assert.Contains("Tree/Crystals: text \"21\"", Play.Shown(paid, 0));

        string data = Play.NewData();
        // The saved values are JSON strings wrapping key/value objects, in the same format as
        // Play.WithCrystals; level 2 with 3 waterings needs one pour to reach the last level,
        // which shows MAX LEVEL! and no timer or unlock buttons.
        File.WriteAllText(Path.Combine(data, "playerprefs.json"), """
            {"user_default_tree_level": "{\"key\":\"user_default_tree_level\",\"value\":2}",
             "user_default_tree_wwaterings": "{\"key\":\"user_default_tree_wwaterings\",\"value\":3}"}
            """);
        string last = Play.Shown(Play.Run(tree + "call TreeManager.Pour\nwait 15\nshow", data), 0);
        Assert.Contains("Tree/Waterings: text \"MAX LEVEL!\"", last);
        Assert.DoesNotContain("Timer", last);
        Assert.DoesNotContain("Unlock", last);
    }

    [Fact]
    public void AdsBannerAtStartInterstitialAndOnlyFinishedRewards()
    {
        string output = Play.Run(Menu + "call AdsHandler.ShowInterstitial");
        // Three seconds in the menu and one ShowInterstitial call yield a bottom banner request
        // plus an interstitial request and showing.
        Assert.Contains("ad: banner unexpected_platform at Bottom requested", output);
        Assert.Contains("ad: interstitial unexpected_platform requested", output);
        Assert.Contains("ad: interstitial unexpected_platform shown", output);
        string tree = Menu + "call UIMainMenu.OpenTree\nwait 0.1\ncall TreeManager.Pour\nwait 3.5\ncall TreeManager.AdsUnlock\nshow";
        // With ADS_RESULT=Skipped the ad unlock leaves the timer, so only a finished ad clears the
        // wait.
        Assert.Contains("Tree/Timer", Play.Shown(Play.Run(tree, null, "ADS_RESULT=Skipped"), 0));
    }

    [Fact]
    public void ProgressIsKeptAcrossStarts()
    {
        string data = Play.NewData();
        // The first run scores 3, pours once, logs in to VK and joins both groups; the second run
        // on the same folder checks that each of these was saved.
        Play.Run(Round + "touch CoinTrigger\ntouch CoinTrigger\ntouch CoinTrigger\ntouch FailTrigger\ncall UIGameOver.ToMenu\ncall UIMainMenu.OpenTree\nwait 0.1\ncall TreeManager.Pour\nwait 4\n"
            + "call TreeManager.Back\nwait 0.1\ncall UIMainMenu.LoginVK\ncall UIVKManager.LoginOrLogout\nwait 0.1\ncall UIVKManager.JoinUS\ncall UIVKManager.JoinVKGames\nwait 0.1", data);
        string output = Play.Run(Menu + "show\ncall UIMainMenu.OpenTree\nwait 0.1\nshow\ncall TreeManager.Back\nwait 0.1\ncall UIMainMenu.LoginVK\n"
            + "call UIVKManager.LoginOrLogout\nwait 0.1\nshow\ncall UIVKManager.Close\ncall UIMainMenu.Play\ntouch FailTrigger\nshow", data);
        // Ten crystals at start plus the single crystal from the pour make 11.
        Assert.Contains("MainMenu/Crystals: text \"11\"", Play.Shown(output, 0));
        Assert.Contains("Tree/Waterings: text \"1/2\"", Play.Shown(output, 1));
        Assert.Contains("Tree/Timer", Play.Shown(output, 1));
        Assert.Contains("JoinUs: button not interactable", Play.Shown(output, 2));
        Assert.Contains("JoinVKGames: button not interactable", Play.Shown(output, 2));
        Assert.Contains("GameOver/Best: text \"3\"", Play.Shown(output, 3));
    }

    [Fact]
    public void RoadPoolLaysPoolsAndStops()
    {
        // After a second the road holds shown cubes and idle coins; PickUpCoin plays coin_pick,
        // and 70 seconds after StopRound every cube is hidden back in Road/Reserve and no coin is
        // listed.
        string output = Play.Run(Menu + "call RoadPool.StartRound\nwait 1\nshow\ncall RoadPool.PickUpCoin road_coin(Clone)\nshow\ncall RoadPool.StopRound\nwait 70\nshow");
        string road = Play.Shown(output, 0);
        Assert.Contains("Road/ObjectsInWorld/cube(Clone): renderer shown", road);
        Assert.Contains("road_coin(Clone): animation coin_idle", road);
        Assert.Contains("road_coin(Clone): animation coin_pick", Play.Shown(output, 1));
        string stopped = Play.Shown(output, 2);
        Assert.DoesNotContain("renderer shown", stopped);
        Assert.Contains("Road/Reserve/cube(Clone): renderer hidden", stopped);
        Assert.DoesNotContain("road_coin", stopped);
    }

    [Fact]
    public void DropShowsAndHides()
    {
        // The drop starts hidden without text, shows the given picture and "x5" after Set, and
        // hides again after Take.
        string output = Play.Run(Menu + "call UIMainMenu.OpenTree\nwait 0.1\nshow\ncall Drop.Set crystal_rare \"x5\"\nshow\ncall Drop.Take\nshow");
        Assert.Contains("Tree/Drop: image hidden", Play.Shown(output, 0));
        Assert.DoesNotContain("Drop/Text", Play.Shown(output, 0));
        Assert.Contains("Tree/Drop/Picture: image crystal_rare 64x64", Play.Shown(output, 1));
        Assert.Contains("Tree/Drop/Text: text \"x5\"", Play.Shown(output, 1));
        Assert.Contains("Tree/Drop: image hidden", Play.Shown(output, 2));
        Assert.DoesNotContain("Drop/Text", Play.Shown(output, 2));
    }

    [Fact]
    public void TheKeptObjectSurvivesSceneLoadsAndACopyDies()
    {
        // Leaving the store loads the game scene again, yet SHOW ADS is printed once and no error
        // line appears.
        string output = Play.Run(Menu + "call UIMainMenu.GoToStore\nwait 0.1\ncall Store.CloseStore\nwait 0.1\ncall UIMainMenu.Play\nshow");
        Assert.Single(Regex.Matches(output, "SHOW ADS"));
        Assert.Contains("object bebe_game(Clone)", Play.Shown(output, 0));
        Assert.DoesNotContain("error:", output);
    }
}
