// Stand-in for PlayerPrefsX (the community PlayerPrefs extension): arrays kept as one PlayerPrefs string each.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class PlayerPrefsX
{
    // Each string is stored as "<length>:<text>", one after the other.
    public static void SetStringArray(string key, string[] values)
    {
        StringBuilder sb = new StringBuilder();
        foreach (string value in values)
        {
            sb.Append(value.Length).Append(':').Append(value);
        }
        PlayerPrefs.SetString(key, sb.ToString());
    }

    public static string[] GetStringArray(string key)
    {
        string data = PlayerPrefs.GetString(key, "");
        List<string> values = new List<string>();
        for (int i = 0; i < data.Length;)
        {
            int colon = data.IndexOf(':', i);
            int length = int.Parse(data.Substring(i, colon - i));
            values.Add(data.Substring(colon + 1, length));
            i = colon + 1 + length;
        }
        return values.ToArray();
    }

    public static void SetIntArray(string key, int[] values)
    {
        PlayerPrefs.SetString(key, string.Join(",", values));
    }

    public static int[] GetIntArray(string key)
    {
        string data = PlayerPrefs.GetString(key, "");
        return data.Length == 0 ? new int[0] : data.Split(',').Select(int.Parse).ToArray();
    }
}
