/*
 * Keeps each table's background name in static dictionaries that every instance shares, and
 * constructing a tables resets them to tables 1 to 7, each with background "1". setActiveTable and
 * setTableBG change demo.table or that table's entry, then load Materials/table_<name>_mat onto
 * the object named plane. The get and load pairs turn the table numbers, backgrounds and saved
 * tables into ';'-joined strings and back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class table
{
    public string textureName = "1";
}

/// <summary>
/// Tables 1 to 7 and the saved tables. The active table's background is shown on the table plane.
/// </summary>
public class tables
{
    static public Dictionary<int, table> tableList = new Dictionary<int, table>();
    static public Dictionary<string, string[]> savedTables = new Dictionary<string, string[]>();

    public tables()
    {
        tableList.Clear();
        savedTables.Clear();
        for (int i = 1; i <= 7; i++)
        {
            tableList.Add(i, new table());
        }
    }

    public void setActiveTable(int newTable)
    {
        demo.table = newTable;
        showBG();
    }

    public void setTableBG(string bg)
    {
        // demo.table must be a key of tableList here, or the lookup throws KeyNotFoundException.
        tableList[demo.table].textureName = bg;
        showBG();
    }

    private void showBG()
    {
        GameObject.Find("plane").renderer.material = Resources.Load("Materials/table_" + tableList[demo.table].textureName + "_mat") as Material;
    }

    /// <summary>
    /// The tables' numbers joined by ';'.
    /// </summary>
    public string getTablesState()
    {
        return String.Join(";", tableList.Keys.Select(k => k.ToString()).ToArray());
    }

    /// <summary>
    /// Only adds tables that are missing, so "1;2;9" adds table 9 and none are removed. Run it
    /// before loadBGs, which throws for an unknown table number.
    /// </summary>
    public void loadTablesState(string state)
    {
        foreach (string n in state.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            if (!tableList.ContainsKey(int.Parse(n)))
            {
                tableList.Add(int.Parse(n), new table());
            }
        }
    }

    /// <summary>
    /// Each table's background as "table:background", joined by ';'.
    /// </summary>
    public string getBGs()
    {
        return String.Join(";", tableList.Select(t => t.Key + ":" + t.Value.textureName).ToArray());
    }

    public void loadBGs(string bgs)
    {
        foreach (string bg in bgs.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] e = bg.Split(':');
            tableList[int.Parse(e[0])].textureName = e[1];
        }
    }

    /// <summary>
    /// Each saved table as "name:coins:background", joined by ';'.
    /// </summary>
    public string getSavedTables()
    {
        return String.Join(";", savedTables.Select(t => t.Key + ":" + t.Value[0] + ":" + t.Value[1]).ToArray());
    }

    public void loadSavedTables(string saved)
    {
        foreach (string t in saved.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] e = t.Split(':');
            // Replaces any entry of the same name, and each entry needs three ':'-separated fields
            // or e[2] throws.
            savedTables[e[0]] = new string[2] { e[1], e[2] };
        }
    }
}
