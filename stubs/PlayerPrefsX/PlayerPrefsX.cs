// Replacement of the "PlayerPrefsX" add-on (arrays and bools kept in PlayerPrefs), which the game's files did not carry; written from its callers.
using System.Globalization;
using System.Text;
using UnityEngine;

// Each value is one PlayerPrefs entry under its own key (so PlayerPrefs.DeleteKey removes it), an array as one string.
// An array that was never saved reads back empty.
public static class PlayerPrefsX
{
    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static bool GetBool(string key, bool defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
    }

    // "1,2,3"
    public static void SetIntArray(string key, int[] values)
    {
        var parts = new string[values.Length];
        for (int i = 0; i < values.Length; i++) parts[i] = values[i].ToString(CultureInfo.InvariantCulture);
        PlayerPrefs.SetString(key, string.Join(",", parts));
    }

    public static int[] GetIntArray(string key)
    {
        string[] parts = Split(key, ',');
        var values = new int[parts.Length];
        for (int i = 0; i < parts.Length; i++) values[i] = int.Parse(parts[i], CultureInfo.InvariantCulture);
        return values;
    }

    // r,g,b,a of each colour: "r,g,b,a,r,g,b,a"
    public static void SetColorArray(string key, Color[] values)
    {
        var parts = new string[values.Length * 4];
        for (int i = 0; i < values.Length; i++)
        {
            parts[i * 4] = values[i].r.ToString("R", CultureInfo.InvariantCulture);
            parts[i * 4 + 1] = values[i].g.ToString("R", CultureInfo.InvariantCulture);
            parts[i * 4 + 2] = values[i].b.ToString("R", CultureInfo.InvariantCulture);
            parts[i * 4 + 3] = values[i].a.ToString("R", CultureInfo.InvariantCulture);
        }
        PlayerPrefs.SetString(key, string.Join(",", parts));
    }

    public static Color[] GetColorArray(string key)
    {
        string[] parts = Split(key, ',');
        var values = new Color[parts.Length / 4];
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = new Color(float.Parse(parts[i * 4], CultureInfo.InvariantCulture), float.Parse(parts[i * 4 + 1], CultureInfo.InvariantCulture),
                float.Parse(parts[i * 4 + 2], CultureInfo.InvariantCulture), float.Parse(parts[i * 4 + 3], CultureInfo.InvariantCulture));
        }
        return values;
    }

    // Each string as "<length>:<text>", one after the other, so any text (separators included) reads back as it was.
    public static void SetStringArray(string key, string[] values)
    {
        var sb = new StringBuilder();
        foreach (string s in values)
        {
            string text = s ?? "";
            sb.Append(text.Length.ToString(CultureInfo.InvariantCulture)).Append(':').Append(text);
        }
        PlayerPrefs.SetString(key, sb.ToString());
    }

    public static string[] GetStringArray(string key)
    {
        string data = PlayerPrefs.GetString(key);
        var values = new System.Collections.Generic.List<string>();
        int pos = 0;
        while (pos < data.Length)
        {
            int colon = data.IndexOf(':', pos);
            int length = int.Parse(data.Substring(pos, colon - pos), CultureInfo.InvariantCulture);
            values.Add(data.Substring(colon + 1, length));
            pos = colon + 1 + length;
        }
        return values.ToArray();
    }

    static string[] Split(string key, char separator)
    {
        string data = PlayerPrefs.GetString(key);
        return data.Length == 0 ? new string[0] : data.Split(separator);
    }
}
