using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// A coin's entry in Dice.diceList.
/// </summary>
public class RollingDie
{
    public Die die;
    public string type;
    public int grp;
    public int tableNum;
    public bool sleeping;
    public bool sleep;
}

public class Dice2
{
    static public string color = "25cents";
}

/// <summary>
/// Keeps the coins of all tables. A coin's type is "coin-" and its design; each type has its own
/// group, and a coin's grp is its group's index in dGroups.
/// </summary>
public class Dice : MonoBehaviour
{
    static public string[] coinTypes = new string[] { "25cents", "10cents", "1cent", "coin" };
    // Coins by name; names are numbered in order of creation, so the list keeps that order.
    static public SortedDictionary<string, RollingDie> diceList = new SortedDictionary<string, RollingDie>();
    static public ArrayList dGroups = new ArrayList();
    // Face names and values in the order of Die.getVal: heads, then tails; the total counts heads.
    static public Dictionary<string, string[]> dArray = coinTypes.ToDictionary(c => "coin-" + c, c => new string[] { "heads", "tails" });
    static public Dictionary<string, int[]> dValues = coinTypes.ToDictionary(c => "coin-" + c, c => new int[] { 1, 0 });
    static public float save_dim = 250f;
    static private int serial = 0;

    static private List<RollingDie> onTable(int tableNum)
    {
        return diceList.Values.Where(d => d.tableNum == tableNum).ToList();
    }

    static private int groupOf(string type)
    {
        if (!dGroups.Contains(type))
        {
            dGroups.Add(type);
        }
        return dGroups.IndexOf(type);
    }

    static public void unsleepAllDice(int tableNum)
    {
        foreach (RollingDie d in onTable(tableNum))
        {
            d.sleeping = false;
            d.sleep = false;
        }
    }

    /// <summary>
    /// Makes a coin of the type on the table, lying flat with a random face up at a random place
    /// inside the view, and shown only when its table is the active one.
    /// </summary>
    private RollingDie newDie(string type, int tableNum)
    {
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
        go.name = "coin" + (serial++).ToString("D5");
        go.tag = "die";
        go.AddComponent<Rigidbody>();
        go.AddComponent<AudioSource>();
        RollingDie rd = new RollingDie();
        rd.die = go.AddComponent<Die>();
        rd.type = type;
        rd.grp = groupOf(type);
        rd.tableNum = tableNum;
        diceList.Add(go.name, rd);
        go.transform.position = new Vector3(1.4f * demo.urBound.x * (UnityEngine.Random.value - 0.5f), 0.5f, demo.urBound.z * (UnityEngine.Random.value - 0.5f));
        go.transform.eulerAngles = new Vector3(UnityEngine.Random.value < 0.5f ? 0 : 180, 360 * UnityEngine.Random.value, 0);
        go.transform.localScale = dieScale();
        go.renderer.material = Resources.Load("Materials/coin_" + type.Substring(5) + "_mat") as Material;
        go.active = tableNum == demo.table;
        return rd;
    }

    static private Vector3 dieScale()
    {
        return new Vector3(0.3f * demo.dieSize, 0.03f * demo.dieSize, 0.3f * demo.dieSize);
    }

    private void deleteDie(RollingDie d)
    {
        diceList.Remove(d.die.name);
        Destroy(d.die.gameObject);
    }

    public void addDie(string type)
    {
        if (onTable(demo.table).Count < demo.MAX_DICE_NUMBER)
        {
            newDie(type, demo.table);
        }
    }

    public void removeDie()
    {
        RollingDie last = onTable(demo.table).LastOrDefault();
        if (last != null)
        {
            deleteDie(last);
        }
    }

    public void recolorDie(string name, string clr)
    {
        if (diceList.ContainsKey(name))
        {
            RollingDie d = diceList[name];
            d.type = "coin-" + clr;
            d.grp = groupOf(d.type);
            d.die.gameObject.renderer.material = Resources.Load("Materials/coin_" + clr + "_mat") as Material;
        }
    }

    public void randomRoll(int tableNum)
    {
        foreach (RollingDie d in onTable(tableNum))
        {
            d.die.kickDie();
        }
    }

    public void randomRoll(int tableNum, Vector3 force)
    {
        foreach (RollingDie d in onTable(tableNum))
        {
            d.die.kickDie(force);
        }
    }

    /// <summary>
    /// Starts a new draw on the table: every coin is read, and the reshake leaves frozen coins alone.
    /// </summary>
    public void makeBlindDraw(int tableNum)
    {
        foreach (RollingDie d in onTable(tableNum))
        {
            d.sleeping = false;
            d.sleep = d.die.isFrozen;
        }
    }

    public bool isRolling(string name)
    {
        return diceList.ContainsKey(name) && !diceList[name].die.rigidbody.IsSleeping();
    }

    public bool isRolling(int tableNum)
    {
        return onTable(tableNum).Any(d => isRolling(d.die.name));
    }

    public void toggleDieFreeze(string name)
    {
        Rigidbody body = diceList[name].die.rigidbody;
        body.isKinematic = !body.isKinematic;
    }

    public void unfreezeAllDice()
    {
        foreach (RollingDie d in diceList.Values)
        {
            d.die.rigidbody.isKinematic = false;
        }
    }

    public void disableDice(int tableNum)
    {
        foreach (RollingDie d in onTable(tableNum))
        {
            d.die.gameObject.active = false;
        }
    }

    public void enableDice(int tableNum)
    {
        foreach (RollingDie d in onTable(tableNum))
        {
            d.die.gameObject.active = true;
        }
    }

    /// <summary>
    /// Brings the table's coins back into play.
    /// </summary>
    public void unsetRemoveMode(int tableNum)
    {
        foreach (RollingDie d in onTable(tableNum))
        {
            d.sleeping = false;
            d.die.gameObject.active = true;
        }
    }

    public void resizeDice()
    {
        foreach (RollingDie d in diceList.Values)
        {
            d.die.transform.localScale = dieScale();
        }
    }

    public void removeDiceOnTable(int tableNum)
    {
        foreach (RollingDie d in onTable(tableNum))
        {
            deleteDie(d);
        }
    }

    /// <summary>
    /// The table's coins as their types joined by ','.
    /// </summary>
    public string getDiceOnTable(int tableNum)
    {
        return String.Join(",", onTable(tableNum).Select(d => d.type).ToArray());
    }

    public void setDiceOnTable(int tableNum, string dice)
    {
        foreach (string type in dice.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            newDie(type, tableNum);
        }
    }

    /// <summary>
    /// Every coin's type, in order, joined by ';'. Loading replaces all coins.
    /// </summary>
    public string getDiceTypes()
    {
        return String.Join(";", diceList.Values.Select(d => d.type).ToArray());
    }

    public void loadDiceTypes(string types)
    {
        foreach (RollingDie d in diceList.Values.ToList())
        {
            deleteDie(d);
        }
        serial = 0;
        setDiceOnTable(0, types.Replace(';', ','));
    }

    public string getDiceGroups()
    {
        return String.Join("|", dGroups.Cast<string>().ToArray());
    }

    public void loadDiceGroups(string groups)
    {
        dGroups = new ArrayList(groups.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
        foreach (RollingDie d in diceList.Values)
        {
            d.grp = groupOf(d.type);
        }
    }

    /// <summary>
    /// Every coin's table and place on it, in order: "table,x,z" joined by ';'.
    /// </summary>
    public string getCurrentTables()
    {
        return String.Join(";", diceList.Values.Select(d => String.Format(CultureInfo.InvariantCulture, "{0},{1},{2}",
            d.tableNum, d.die.transform.position.x, d.die.transform.position.z)).ToArray());
    }

    public void loadCurrentTables(string tablesOfDice)
    {
        string[] entries = tablesOfDice.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        List<RollingDie> dice = diceList.Values.ToList();
        for (int i = 0; i < entries.Length && i < dice.Count; i++)
        {
            string[] e = entries[i].Split(',');
            dice[i].tableNum = int.Parse(e[0]);
            dice[i].die.transform.position = new Vector3(float.Parse(e[1], CultureInfo.InvariantCulture), 0.5f, float.Parse(e[2], CultureInfo.InvariantCulture));
        }
    }
}
