// Stand-in for the app's Android activity, which Unity reaches through AndroidJavaClass and
// AndroidJavaObject. The activity's screens, ads and vibrator are not rebuilt: each call is printed
// as one line and kept in calls, where a test can read it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public static List<string> calls = new List<string>();

        public void Call(string methodName, params object[] args)
        {
            string line = methodName + (args.Length > 0 ? " " + string.Join(" ", args) : "");
            calls.Add(line);
            Console.WriteLine("activity: " + line);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }

        public T GetStatic<T>(string fieldName) where T : new() { return new T(); }
    }
}
