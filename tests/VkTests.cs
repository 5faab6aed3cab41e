/*
 * These tests drive the game with text scripts of wait, call, touch, land and show commands passed
 * to Play.Run, then check the returned log. Play.Shown(output, n) picks the screen dump from the
 * nth show. Tests that need a signed-in user start with the SignIn prefix, and the rest run signed
 * out. Asserts cover both the VK request lines, written as "vk: method params -> result", and what
 * each screen displays afterwards.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The VK features, through the player's scenes and the VK API replacement that it starts.</summary>
public class VkTests
{
    /// <summary>
    /// Waits 3.1 first, as every script here does, then opens the VK screen from the main menu and
    /// presses sign in. It leaves that screen open, so most tests close it next.
    /// </summary>
    const string SignIn = "wait 3.1\ncall UIMainMenu.LoginVK\ncall UIVKManager.LoginOrLogout\nwait 0.1\n";

    [Fact]
    public void SigningInShowsTheUsersNamePhotoAndTopThree()
    {
        // Closing the VK screen and waiting 1.2 gives the menu time to fill its name, avatar and
        // leaders before the only show.
        string output = Play.Run(SignIn + "call UIVKManager.Close\nwait 1.2\nshow");
        string menu = Play.Shown(output, 0);
        Assert.Contains("vk: users.get user_id=1001 fields=photo_100 -> ok", output);
        Assert.Contains("MainMenu/Name: text \"Алексей\\nСмирнов\"", menu);
        Assert.Contains("MainMenu/Avatar: image sprite 100x100", menu);
        // The second entry is cut with an ellipsis while the others are whole, so this pins the
        // shortening of long names.
        Assert.Contains("MainMenu/Leaders: text \"1. Татьяна Морозова - 140\\n2. Светлана Констан... - 112\\n3. Андрей Лебедев - 95\\n\"", menu);
    }

    [Fact]
    public void SignedOutVkErrorsLeaveTheScreensAsTheyWere()
    {
        // With no sign-in, the leaderboard request fails with error 5. The menu must still be
        // shown after the open attempt, and no "error:" line may be logged.
        string output = Play.Run("wait 3.1\nshow\ncall UIMainMenu.OpenLeaderboard\nshow");
        Assert.Contains("vk: apps.getLeaderboard type=score global=1 -> error 5", output);
        Assert.Contains("MainMenu/Leaders: text \"\"", Play.Shown(output, 0));
        Assert.Contains("MainMenu/Leaders", Play.Shown(output, 1));
        Assert.DoesNotContain("error:", output);

        // Signs out after opening the friend zone and then reopens VK. The friends request then
        // goes out with an empty user_id and fails quietly.
        string reopened = Play.Run(SignIn + "call UIVKManager.ShowFriendZone\nwait 0.2\ncall UIVKManager.LoginOrLogout\ncall UIVKManager.Close\ncall UIMainMenu.LoginVK\nwait 0.2");
        Assert.Contains("vk: friends.get user_id= order=name fields=photo_100 count=500 -> error 5", reopened);
        Assert.DoesNotContain("error:", reopened);
    }

    [Fact]
    public void GameOverPostsTheScoreAndRefreshesTheLeaders()
    {
        // 141 coin touches, each followed by one second, score 141, which is one above the top
        // entry's 140. The user should therefore lead the refreshed list, in red.
        string coins = string.Concat(Enumerable.Repeat("touch CoinTrigger\nwait 1\n", 141));
        string output = Play.Run(SignIn + "call UIVKManager.Close\ncall UIMainMenu.Play\nland\nwait 0.4\n" + coins + "touch FailTrigger\nwait 0.2\nshow\ncall UIGameOver.ToMenu\nwait 0.1\nshow");
        Assert.Contains("vk: secure.addAppEvent user_id=1001 activity_id=2 value=141 -> ok", output);
        // The game over screen's debug text carries the raw reply to the score post.
        Assert.Contains("GameOver/Debug: text \"{\"response\":1}\"", Play.Shown(output, 0));
        Assert.Contains("Leaders: text \"<color=red>1. Алексей Смирнов - 141</color>\\n2. Татьяна Морозова - 140", Play.Shown(output, 1));
    }

    [Fact]
    public void VkScreenSignsInAndOutAndJoinsTheGroups()
    {
        // Shows 0 to 4 are: signed out, signed in, after both joins, signed out again, and the
        // store's next item.
        string output = Play.Run("wait 3.1\ncall UIMainMenu.LoginVK\nshow\ncall UIVKManager.LoginOrLogout\nwait 0.1\nshow\ncall UIVKManager.JoinUS\ncall UIVKManager.JoinVKGames\nwait 0.1\nshow\n"
            + "call UIVKManager.LoginOrLogout\nshow\ncall UIVKManager.Close\ncall UIMainMenu.GoToStore\nwait 0.1\ncall Store.Next true\nshow");
        Assert.Contains("Login/Text: text \"Войти в VK\"", Play.Shown(output, 0));
        Assert.Contains("JoinUs: button not interactable", Play.Shown(output, 0));
        Assert.Contains("Login/Text: text \"Выйти\"", Play.Shown(output, 1));
        Assert.Contains("InviteFriends: button interactable", Play.Shown(output, 1));
        Assert.Contains("vk: groups.join group_id=132382913 -> ok", output);
        Assert.Contains("vk: groups.join group_id=100000001 -> ok", output);
        // Both join buttons stop being interactable once their groups are joined.
        Assert.Contains("JoinUs: button not interactable", Play.Shown(output, 2));
        Assert.Contains("JoinVKGames: button not interactable", Play.Shown(output, 2));
        Assert.Contains("InviteFriends: button interactable", Play.Shown(output, 2));
        Assert.Contains("Login/Text: text \"Войти в VK\"", Play.Shown(output, 3));
        Assert.Contains("InviteFriends: button not interactable", Play.Shown(output, 3));
        // After signing out, this item offers Select rather than the SocialBuy button seen in the
        // last test.
        Assert.Contains("Store/Name: text \"Лис\"", Play.Shown(output, 4));
        Assert.Contains("Store/Select: button", Play.Shown(output, 4));
    }

    [Fact]
    public void FriendZonePagesWrapAndConfirmSendsTheInvite()
    {
        // Shows 0 to 4 are: page one, page two, the wrap back to page one after a second forward
        // move, page two again after a backward move, and the view after closing.
        string output = Play.Run(SignIn + "call UIVKManager.ShowFriendZone\nwait 0.2\nshow\ncall MySocialFriendPanel.Confirm\ncall UIVKFriendzone.Move true\nwait 0.1\nshow\n"
            + "call UIVKFriendzone.Move true\nwait 0.1\nshow\ncall UIVKFriendzone.Move false\nwait 0.1\nshow\ncall MySocialFriendPanel[1].Ask\ncall MySocialFriendPanel.Confirm\nwait 0.1\ncall UIVKFriendzone.Close\nshow");
        string first = Play.Shown(output, 0);
        // Page one holds five panels, each with a two-word name and a 100x100 photo.
        Assert.Equal(5, Regex.Matches(first, @"FriendPanel\(Clone\)/Name: text ""\S+ \S+""").Count);
        Assert.Equal(5, Regex.Matches(first, @"FriendPanel\(Clone\)/Photo: image sprite 100x100").Count);
        Assert.Contains("Name: text \"Анна Попова\"", first);
        string second = Play.Shown(output, 1);
        Assert.Contains("Name: text \"Сергей Васильев\"", second);
        // Page two is partly filled, with two of its photo slots hidden.
        Assert.Equal(2, Regex.Matches(second, @"Photo: image hidden").Count);
        Assert.Equal(first, Play.Shown(output, 2));
        Assert.Equal(second, Play.Shown(output, 3));
        // Confirm without a prior Ask sends nothing. Only Ask on panel 1 followed by Confirm sends
        // an invite, and exactly one.
        Assert.Single(Regex.Matches(output, "apps.sendRequest"));
        Assert.Contains("vk: apps.sendRequest user_id=1009 type=invite -> ok", output);
        Assert.DoesNotContain("FriendZone", Play.Shown(output, 4));
    }

    [Fact]
    public void LeaderboardShowsTopTenTheUserInRedAndSwitches()
    {
        string output = Play.Run(SignIn + "call UIVKManager.Close\ncall UIMainMenu.OpenLeaderboard\nwait 0.2\nshow\ncall UILeaderboard.Switch ToggleFriends\nshow\ncall UILeaderboard.Close\nshow");
        string all = Play.Shown(output, 0);
        Assert.Contains("Leaderboard/All/Text: text \"1. Татьяна Морозова - 140\\n", all);
        // The top ten is followed by the user's own row at rank 14 in red, with no 11th line.
        Assert.Contains("\\n10. Сергей Васильев - 31\\n<color=red>14. Алексей Смирнов - 4</color>\\n\"", all);
        Assert.DoesNotContain("11. ", all);
        string friends = Play.Shown(output, 1);
        Assert.Contains("ToggleFriends: toggle on", friends);
        Assert.DoesNotContain("Leaderboard/All", friends);
        // On the friends tab the same user ranks ninth.
        Assert.Contains("\\n<color=red>9. Алексей Смирнов - 4</color>\\n\"", friends);
        Assert.Contains("MainMenu", Play.Shown(output, 2));

        // Signed out, the leaderboard screen never opens.
        Assert.DoesNotContain("Leaderboard/", Play.Run("wait 3.1\ncall UIMainMenu.OpenLeaderboard\nwait 0.2\nshow"));

        // Reopens the board after a trip to the store to check that it loads again without errors.
        string reloaded = Play.Run(SignIn + "call UIVKManager.Close\ncall UIMainMenu.OpenLeaderboard\nwait 0.2\ncall UILeaderboard.Close\ncall UIMainMenu.GoToStore\nwait 0.1\n"
            + "call Store.CloseStore\nwait 0.1\ncall UIMainMenu.OpenLeaderboard\nwait 0.2\nshow");
        Assert.Contains("Leaderboard/All/Text: text \"1. Татьяна Морозова - 140\\n", Play.Shown(reloaded, 0));
        Assert.DoesNotContain("error:", reloaded);
    }

    [Fact]
    public void SocialByuSignsInJoinsAndOwnsTheFox()
    {
        // Signed out, the next store item offers SocialBuy. Pressing it authorizes, joins the
        // group and swaps SocialBuy for Select.
        string output = Play.Run("wait 3.1\ncall UIMainMenu.GoToStore\nwait 0.1\ncall Store.Next true\nshow\ncall Store.SocialByu\nwait 0.2\nshow");
        Assert.Contains("Store/SocialBuy: button", Play.Shown(output, 0));
        Assert.Contains("vk: authorize", output);
        Assert.Contains("vk: groups.join group_id=132382913 -> ok", output);
        Assert.Contains("Store/Select: button", Play.Shown(output, 1));
        Assert.DoesNotContain("SocialBuy", Play.Shown(output, 1));
    }
}
