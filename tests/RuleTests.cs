/*
 * Checks the rules that play depends on, each test on a fresh Game: which inputs start a roll, the
 * double-tap window, the reshake of a coin left on its edge, the coin limit and freezing. It also
 * covers the gravity and shake-sensitivity fields, short settings messages, and the wiping of
 * prefs saved under another code version.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The rules, branches and error paths that play rests on.
public class RuleTests
{
    [Fact]
    public void KeysAndAShakeRollTheTable()
    {
        Game g = new Game();
        g.Add(1);
        foreach (string input in new[] { "key F7", "key F8", "tilt 1 0 0" })
        {
            // Four seconds let the coin settle, so each input is tried from rest.
            g.Do("wait 4");
            Assert.False(g.d.dice.isRolling(1));
            g.Do(input);
            Assert.True(g.d.dice.isRolling(1), input);
        }
    }

    [Fact]
    public void SecondTapRollsOnlyWithinHalfASecond()
    {
        Game g = new Game();
        g.Add(1);
        // Taps 0.6 s apart are not a double tap, but the third tap, right after the second, is.
        g.Do("wait 0.6", "tap 540 1690", "wait 0.6", "tap 540 1690");
        Assert.False(g.d.dice.isRolling(1));
        g.Do("tap 540 1690");
        Assert.True(g.d.dice.isRolling(1));
    }

    [Fact]
    public void ReshakeKicksACoinOnItsEdgeUntilItReads()
    {
        Game g = new Game();
        g.Add(1);
        // Stands the coin on its edge, which a background change is expected to read as no face,
        // total 0, until reshake is on.
        g.Coins[0].transform.eulerAngles = new Vector3(90, 0, 0);
        g.Do("send setTableBG 2", "wait 0.5");
        Assert.Equal("total 0", guitext.total);
        demo.useReshake = true;
        g.Do("send setTableBG 3", "wait 4");
        Assert.Matches("^1 coin-25cents: (heads|tails), total [01]$", guitext.total);
    }

    [Fact]
    public void NoCoinPastTheMaximumAndMinusOnAnEmptyTable()
    {
        Game g = new Game();
        g.Do("tap 150 177");
        Assert.Empty(g.Coins);
        // addDie fills the table to the maximum directly, and then the plus button must add
        // nothing.
        for (int i = 0; i < demo.MAX_DICE_NUMBER; i++) g.d.dice.addDie("coin-25cents");
        g.Add(1);
        Assert.Equal(demo.MAX_DICE_NUMBER, g.Coins.Count);
    }

    [Fact]
    public void AFrozenCoinHoldsStillUntilFreezeIsOff()
    {
        Game g = new Game();
        g.Add(1);
        g.Do("send JavaMessage 1;1;1;1;1;1", "tap " + Game.At(g.Coins[0]));
        Assert.True(g.Coins[0].GetComponent<Die>().isFrozen);
        g.Do("key F7", "tilt 1 0 0", "tap 540 1690", "tap 540 1690");
        Assert.False(g.d.dice.isRolling(1));
        g.Do("send JavaMessage 1;1;1;0;1;1", "key F7");
        Assert.True(g.d.dice.isRolling(1));
    }

    [Fact]
    public void GravityAndSensitivityTablesAndShortSettings()
    {
        Game g = new Game();
        g.Add(1);
        // Shake sensitivity is the last field: at 1 a full tilt does not roll, and at 10 a tilt of
        // 0.7 does.
        g.Do("send JavaMessage 0;1;1;0;1;0;0;1;9;0;0;1;1;0;1;0;1", "tilt 1 0 0", "wait 0.1");
        Assert.Equal(-10, Physics.gravity.y);
        Assert.False(g.d.dice.isRolling(1));
        g.Do("send JavaMessage 0;1;1;0;1;0;0;1;9;0;0;1;1;0;1;0;10", "tilt 0.7 0 0", "wait 0.1");
        Assert.True(g.d.dice.isRolling(1));
        // Settings messages of six and of three fields must leave gravity, vibration and shake as
        // they were.
        g.Do("send JavaMessage 0;0;0;0;0;3", "send JavaMessage 0;0;0", "wait 0.1");
        Assert.Equal(-10, Physics.gravity.y);
        Assert.True(demo.useVibration && demo.useShake);
    }

    [Fact]
    public void PrefsOfAnotherVersionAreWiped()
    {
        Game g = new Game();
        g.Add(1);
        g.Do("send OnApplicationPause");
        // A lower stored version makes the restart discard the saved coins and empty the static
        // dice list.
        PlayerPrefs.SetInt("bundle_version", demo.CODE_VERSION - 1);
        g = new Game(true);
        Assert.Empty(g.Coins);
        Assert.Empty(Dice.diceList);
    }
}
