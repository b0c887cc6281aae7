using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as the example starts it: the scene built, Awake and Start run, input given as typed lines.
/// </summary>
public class Game
{
    static string prefs = Path.Combine(Path.GetTempPath(), "coin-table-tests.prefs");
    // demo's static fields as a new process has them, put back before each start.
    static List<KeyValuePair<FieldInfo, object>> statics = typeof(demo).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
        .Where(f => !f.IsLiteral).Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null))).ToList();
    public demo d;
    public StringWriter output = new StringWriter();

    // A first start, or with again a start on the prefs that the last game left.
    public Game(bool again = false)
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS", prefs);
        if (!again) File.Delete(prefs);
        foreach (KeyValuePair<FieldInfo, object> s in statics) s.Key.SetValue(null, s.Value);
        AndroidJavaObject.calls.Clear();
        Console.SetOut(output);
        d = Scene.Build();
        PlayerLoop.Run(0.1f);
    }

    public void Do(params string[] lines)
    {
        foreach (string line in lines) Program.Command(line);
    }

    public string Calls { get { return string.Join("\n", AndroidJavaObject.calls); } }
    public List<GameObject> Coins { get { return PlayerLoop.objects.Where(g => g.tag == "die" && g.active).ToList(); } }
    public string Material(string name) { return GameObject.Find(name).renderer.material.name; }

    // The screen point over a coin, for the portrait camera.
    public static string At(GameObject coin)
    {
        Vector3 p = coin.transform.position;
        return (int)(540 * (1 + p.x / 8.97f)) + " " + (int)(960 * (1 + p.z / 15.95f));
    }

    public void Add(int n)
    {
        for (int i = 0; i < n; i++) Do("tap 930 177");
    }

    // A double tap on the empty table, above the coins, then the time they take to settle.
    public void Roll()
    {
        Do("tap 540 1690", "tap 540 1690", "wait 4");
    }
}
