/*
 * Drives the example end to end, one fresh Game per test, through the same typed commands a player
 * or the Android side would send. It checks the scene, the static state of demo, Dice2 and tables,
 * and the calls kept in AndroidJavaObject.calls. Screen points assume the portrait 1080 by 1920
 * screen: 930 177 adds a coin, 150 177 removes one, and 540 1690 is empty table above the coins.
 * Game wipes the prefs file unless built with again, so the restart tests see only what the last
 * game saved. The tests share statics, which is why the assembly runs them one at a time.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// What the player does, through the example's scene and commands.
public class PlayTests
{
    /// <summary>
    /// Compares by squared distance, so vectors within 0.01 of each other pass, which absorbs float
    /// drift from the layout math.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).sqrMagnitude < 1e-4f, expected + " != " + actual);
    }

    [Fact]
    public void StartLoadsLaysOutAndLaunches()
    {
        // Game has already run 0.1 s after building the scene, so Awake, Start and the first
        // frames are done, and the test expects exactly one call, Launch.
        Game g = new Game();
        Assert.Equal("Launch", AndroidJavaObject.calls.Single());
        Assert.Equal(demo.MODE_ROLL, demo.mode);
        Near(new Vector3(0, 2, 15.36f), g.d.wall3.transform.position);
        // With the 1080 by 1920 screen this is 20520 / 1152 = 17.8125, compared to three decimals.
        Assert.Equal(19 * 1080 / (1920 * 0.6f), g.d.plane.transform.localScale.x, 3);
        Assert.Equal("Materials/table_1_mat", g.Material("plane"));
        Assert.Equal("Materials/coin_25cents_mat", g.Material("coinModel"));
    }

    [Fact]
    public void DoubleTapRollsShowsTotalAndKeepsHistory()
    {
        Game g = new Game();
        g.Add(2);
        g.Roll();
        string shown = GameObject.Find("total").GetComponent<TextMesh>().text;
        // The text lists each coin's face, and the next check counts the word heads in it, so the
        // total must equal the number of heads: heads tails gives total 1.
        Assert.Matches("^2 coin-25cents: (heads|tails) (heads|tails), total ", shown);
        Assert.EndsWith("total " + Regex.Matches(shown, "heads").Count, shown);
        g.Do("send openHistory");
        Assert.Equal("openHistory " + shown, AndroidJavaObject.calls.Last());
    }

    [Fact]
    public void PlusAndMinusAddAndRemoveCoins()
    {
        Game g = new Game();
        Transform plus = GameObject.Find("plus").transform;
        Vector3 at = plus.position;
        // Pressing the plus button moves it, and releasing must put it back at exactly the same
        // position, since Assert.Equal here has no tolerance.
        g.Do("down 930 177", "wait 0.1");
        Assert.NotEqual(at, plus.position);
        g.Do("up 930 177", "wait 0.1");
        Assert.Equal(at, plus.position);
        g.Add(1);
        // Coins are named by a five-digit counter from zero, and a new coin takes the material of
        // the current coin type.
        Assert.Equal(new[] { "coin00000", "coin00001" }, g.Coins.Select(c => c.name));
        Assert.Equal("Materials/coin_25cents_mat", g.Material("coin00001"));
        g.Do("tap 150 177", "wait 0.1");
        Assert.Equal("coin00000", g.Coins.Single().name);
    }

    [Fact]
    public void TapFlicksACoinAndDragMovesIt()
    {
        Game g = new Game();
        g.Add(1);
        GameObject coin = g.Coins[0];
        // Game.At maps the coin's x and z to portrait pixels, so a coin at x 0, z 0 gives 540 960.
        g.Do("tap " + Game.At(coin));
        Assert.True(g.d.dice.isRolling(coin.name));
        // Press on the settled coin, move to the far end and release: the coin must end beyond z
        // 10 without rolling, so a drag does not count as a flick.
        g.Do("wait 4", "down " + Game.At(coin), "move 540 1690", "up 540 1690");
        Assert.True(coin.transform.position.z > 10);
        Assert.False(g.d.dice.isRolling(coin.name));
    }

    [Fact]
    public void HoldOpensTheCoinMenu()
    {
        Game g = new Game();
        g.Add(1);
        GameObject coin = g.Coins[0];
        // Press, 0.6 s of game time, release on the coin, split on commas into three commands so
        // the hold can be repeated.
        string hold = "down " + Game.At(coin) + ",wait 0.6,up " + Game.At(coin);
        g.Do(hold.Split(','));
        Assert.True(g.d.dm.isActive());
        Assert.Equal("Freeze", GameObject.Find("freezeBtn").GetComponent<TextMesh>().text);
        g.Do("send onRollBtnPressed", "wait 0.2");
        Assert.True(g.d.dice.isRolling(coin.name));
        Assert.False(g.d.dm.isActive());
        g.Do("wait 4");
        g.Do(hold.Split(','));
        // The color change takes two steps: the menu button sends setDieColor with the coin's name
        // to the Android side, and the answer comes back as a send of name;type.
        g.Do("send onColorBtnPressed", "send setDieColor " + coin.name + ";coin", "wait 0.2");
        Assert.Contains("setDieColor " + coin.name, AndroidJavaObject.calls);
        Assert.Equal("Materials/coin_coin_mat", g.Material(coin.name));
        g.Do(hold.Split(','));
        g.Do("send onFreezeBtnPressed", "wait 0.2");
        Assert.True(coin.GetComponent<Die>().isFrozen);
        g.Do(hold.Split(','));
        Assert.Equal("Unfreeze", GameObject.Find("freezeBtn").GetComponent<TextMesh>().text);
        // A tap on the empty table is expected to close the open menu.
        g.Do("tap 540 1690", "wait 0.2");
        Assert.False(g.d.dm.isActive());
    }

    [Fact]
    public void DesignFromActivitySwipeAndF4()
    {
        Game g = new Game();
        g.Add(1);
        g.Do("send setDiceColor 10cents");
        Assert.Equal("Materials/coin_10cents_mat", g.Material("coin00000"));
        Assert.Equal("Materials/coin_10cents_mat", g.Material("coinModel"));
        g.Do("key F4");
        Assert.Equal("coin", Dice2.color);
        // A right-to-left swipe near the top steps the coin design from coin to the first of
        // Dice.coinTypes, and the opposite swipe steps it back.
        g.Do("down 600 100", "up 400 100");
        Assert.Equal(Dice.coinTypes[0], Dice2.color);
        Assert.Equal("Materials/coin_" + Dice.coinTypes[0] + "_mat", g.Material("coinModel"));
        g.Do("down 400 100", "up 600 100");
        Assert.Equal("coin", Dice2.color);
    }

    [Fact]
    public void BackgroundFromActivitySwipeAndSettings()
    {
        Game g = new Game();
        g.Do("send setTableBG 12");
        Assert.Equal("Materials/table_12_mat", g.Material("plane"));
        Assert.Equal(1, Time.timeScale);
        // Swipes across the middle change the background kept in table slot 1, from 12 to 1 and
        // back again.
        g.Do("down 900 1000", "up 300 1000");
        Assert.Equal("1", tables.tableList[1].textureName);
        g.Do("down 300 1000", "up 900 1000");
        Assert.Equal("12", tables.tableList[1].textureName);
        g.Do("send loadBG 4");
        Assert.Equal("Materials/table_4_mat", g.Material("plane"));
        // The seventh field of a settings message picks the table background, here 7.
        g.Do("send JavaMessage 1;1;1;0;1;1;7");
        Assert.Equal("Materials/table_7_mat", g.Material("plane"));
    }

    [Fact]
    public void TablesCycleAndKeepASavedTable()
    {
        Game g = new Game();
        g.Add(2);
        // Background 5 goes to table 1, F5 saves it and F1 moves to table 2, which starts empty;
        // F6 is then expected to bring the two saved coins and background 5 into table 2.
        g.Do("send setTableBG 5", "key F5", "key F1");
        Assert.Equal(2, demo.table);
        Assert.Empty(g.Coins);
        g.Do("key F6");
        Assert.Equal(2, g.Coins.Count);
        Assert.Equal("5", tables.tableList[2].textureName);
        // A swipe along the bottom changes only the current table's background, from 8 to 9, and
        // leaves slot 1 at 5.
        g.Do("send setTableBG 8", "down 900 1690", "up 300 1690");
        Assert.Equal("9", tables.tableList[2].textureName);
        Assert.Equal("5", tables.tableList[1].textureName);
        for (int i = 0; i < 6; i++) g.Do("key F1");
        Assert.Equal(1, demo.table);
        Assert.Equal(new[] { "coin00000", "coin00001" }, g.Coins.Select(c => c.name));
    }

    [Fact]
    public void PauseMenuAndTime()
    {
        Game g = new Game();
        g.Do("key Escape");
        Assert.True(g.d.pausdPanel.active);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("setMode 1", AndroidJavaObject.calls.Last());
        g.Do("send JavaMessage menu_pressed");
        Assert.False(g.d.pausdPanel.active);
        Assert.True(g.d.menuPanel.active);
        Assert.Null(GameObject.Find("_removeadsBtn"));
        g.Do("send JavaMessage menu_pressed");
        Assert.False(g.d.menuPanel.active);
        Assert.Equal(1, Time.timeScale);
        g.Do("send setAds 160", "send JavaMessage menu_pressed");
        Assert.NotNull(GameObject.Find("_removeadsBtn"));
        g.Do("send settings", "send removeAds", "send openHelp", "send setDiceColor", "send setBackground", "send JavaMessage escape_pressed");
        Assert.EndsWith("Settings\nremoveAds\nshowHelp\nsetDiceColor\nsetBackground\nsetMode 2", string.Join("\n", AndroidJavaObject.calls));
        g.Do("key F2");
        Assert.Equal(0, Time.timeScale);
        g.Do("key F2");
        Assert.Equal(1, Time.timeScale);
        g.Do("key Escape", "key Escape");
        Assert.True(PlayerLoop.quit);
    }

    [Fact]
    public void SettingsFieldsTakeEffect()
    {
        Game g = new Game();
        g.Add(1);
        // For this full settings message the test expects gravity of 100 down, vibration, sound,
        // shake, total and narrow screen off, background 3, coin scale 1.5 and the wall at 10. Its
        // last field, 0, turns the screen to landscape, which the stub's Screen does by swapping
        // the sides to width 1920.
        g.Do("send JavaMessage 0;0;0;1;0;2;3;0;5;0;0;0;0;0;0;1;10;0", "wait 0.1");
        Near(new Vector3(0, -100, 0), Physics.gravity);
        Assert.False(demo.useVibration || demo.useSound || demo.useShake || demo.showTotal || demo.useNarrowScreen);
        Assert.Equal("Materials/table_3_mat", g.Material("plane"));
        Assert.Equal(1.5f, g.Coins[0].transform.localScale.x, 3);
        Assert.Equal(1920, Screen.width);
        Assert.False(demo.p_mode);
        Assert.Equal(10, g.d.wall1.transform.localPosition.x);
        g.Do("tap 960 950", "wait 4", "send openHistory");
        // With these settings each history entry starts with a date and time, while the shown
        // total stays empty.
        Assert.Matches(@"^openHistory \d{4}-\d\d-\d\d \d\d:\d\d 1 coin-25cents: (heads|tails), total [01]$", AndroidJavaObject.calls.Last());
        Assert.Equal("", guitext.total);
        // The last field, 1, sets p_mode, and 2 on the next message gives auto rotation.
        g.Do("send JavaMessage 0;0;0;1;0;2;3;0;5;0;0;0;0;0;0;1;10;1", "wait 0.1");
        Assert.True(demo.p_mode);
        g.Do("send JavaMessage 0;0;0;1;0;2;3;0;5;0;0;0;0;0;0;1;10;2");
        Assert.Equal(ScreenOrientation.AutoRotation, Screen.orientation);
    }

    [Fact]
    public void TiltTurnsGravity()
    {
        Game g = new Game();
        g.Do("tilt 0.6 0 -0.8", "wait 0.1");
        // The expected gravity has length 70: -56 and 42 are the tilt's -0.8 and 0.6 times 70, on
        // y and z.
        Near(new Vector3(0, -56, 42), Physics.gravity);
        g.Do("send JavaMessage 0;1;1;0;1;1", "tilt 0 0.6 -0.8", "wait 0.1");
        // After this shorter settings message the expected gravity stays straight down at 50,
        // whatever the tilt.
        Near(new Vector3(0, -50, 0), Physics.gravity);
    }

    [Fact]
    public void AdBannerMovesTheFarWall()
    {
        Game g = new Game();
        g.Do("send setAds 160");
        // A banner of 160 is expected to pull the far wall 2.56 nearer than its 15.36.
        Near(new Vector3(0, 2, 15.36f - 2.56f), g.d.wall3.transform.position);
    }

    [Fact]
    public void RotationLaysTheSceneOutAgain()
    {
        Game g = new Game();
        // In landscape, the camera height, field of view and wall 2 are expected to change, and
        // they go back in portrait.
        g.Do("screen 1920 1080");
        Assert.Equal(60, g.d.rollCamera.transform.position.y);
        Assert.Equal(28, g.d.rollCamera.camera.fieldOfView);
        Near(new Vector3(0, 2, 14.8f), g.d.wall2.transform.localPosition);
        g.Do("screen 1080 1920");
        Assert.Equal(30, g.d.rollCamera.transform.position.y);
        Near(new Vector3(9.4f, 2, 0), g.d.wall2.transform.localPosition);
    }

    [Fact]
    public void LeavingAndStartingAgainKeepsEverything()
    {
        Game g = new Game();
        g.Add(2);
        g.Do("send setDiceColor 1cent", "send setTableBG 9", "key F5", "key F1");
        g.Add(1);
        g.Roll();
        // Everything that must survive a restart, joined into one string, including the name of
        // the one remaining coin.
        Func<demo, string> state = d => string.Join("|", d.dice.getDiceTypes(), d.dice.getDiceGroups(), d.dice.getCurrentTables(),
            d.tbl.getBGs(), d.tbl.getSavedTables(), Dice2.color, demo.table, g.Coins.Single().name);
        string before = state(g.d);
        g.Do("send exitPressed");
        Assert.True(PlayerLoop.quit);
        // With again, the prefs file written on exit is kept, so the rebuilt scene must match
        // field for field.
        g = new Game(true);
        Assert.Equal(before, state(g.d));
        g.Do("send openHistory");
        Assert.Matches("^openHistory 1 coin-1cent: (heads|tails), total [01]$", AndroidJavaObject.calls.Last());
    }

    [Fact]
    public void HistoryIsSentAndCleared()
    {
        Game g = new Game();
        g.Add(1);
        g.Roll();
        // The pause saves the pending history, and the next game's roll adds a second entry,
        // joined with a semicolon.
        g.Do("send OnApplicationPause");
        g = new Game(true);
        g.Roll();
        g.Do("send openHistory");
        string[] entries = AndroidJavaObject.calls.Last().Substring("openHistory ".Length).Split(';');
        Assert.Equal(2, entries.Length);
        Assert.All(entries, e => Assert.Matches("^1 coin-25cents: (heads|tails), total [01]$", e));
        g.Do("send JavaMessage clear_history", "send openHistory");
        Assert.Equal("openHistory ", AndroidJavaObject.calls.Last());
    }

    [Fact]
    public void LandingVibratesAndSoundsWithinTheTimers()
    {
        Game g = new Game();
        g.Add(1);
        g.Roll();
        // The roll's landing vibrates and sounds once. Of the two landings sent next, only one
        // adds a vibration and a sound, so repeats close together are held back.
        Assert.Equal(1, AndroidJavaObject.calls.Count(c => c == "vibrateOnColl"));
        Assert.Contains("sound: coin00000", g.output.ToString());
        g.Coins[0].SendMessage("OnCollisionEnter");
        g.Coins[0].SendMessage("OnCollisionEnter");
        Assert.Equal(2, AndroidJavaObject.calls.Count(c => c == "vibrateOnColl"));
        Assert.Equal(2, Regex.Matches(g.output.ToString(), "sound: ").Count);
        // After this settings message and one second of game time, a further landing adds neither
        // a vibration nor a sound.
        g.Do("send JavaMessage 1;0;0;0;1;1", "wait 1");
        g.Coins[0].SendMessage("OnCollisionEnter");
        Assert.Equal(2, AndroidJavaObject.calls.Count(c => c == "vibrateOnColl"));
        Assert.Equal(2, Regex.Matches(g.output.ToString(), "sound: ").Count);
    }
}
