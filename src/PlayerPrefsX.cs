/*
 * Stores vectors and arrays of bools, ints, floats and strings in one PlayerPrefs string per key.
 * It joins the elements with a separator on write and splits and converts each piece on read.
 * Bool, int and float arrays always use '|', strings use '\n' unless a separator char is given,
 * and Vector3 goes through the float array methods. Setters return false for an empty array
 * without storing it, and log and return false if PlayerPrefs.SetString throws. Getters return an
 * empty array for an absent key; the default overloads build a filled array only in that case.
 */
using System;
using System.Text;
using UnityEngine;

public static class PlayerPrefsX
{
    /// <summary>
    /// Writes x, y and z as three '|'-separated floats, so GetVector3 and GetFloatArray read the
    /// same text for this key.
    /// </summary>
    public static bool SetVector3(string key, Vector3 vector)
    {
        return SetFloatArray(key, new float[] { vector.x, vector.y, vector.z });
    }

    public static Vector3 GetVector3(string key)
    {
        float[] arr = GetFloatArray(key);

        // An absent key yields an empty array and ends here as Vector3.zero; any values past the
        // third are ignored.
        if (arr.Length < 3)
        {
            return Vector3.zero;
        }

        return new Vector3(arr[0], arr[1], arr[2]);
    }

    public static bool SetBoolArray(string key, params bool[] boolArray)
    {
        // Nothing is written for an empty array, so a value already stored under the key stays.
        if (boolArray.Length == 0)
        {
            return false;
        }

        StringBuilder buffer = new StringBuilder();
        // Appends every element but the last with a trailing '|' and the last one bare, e.g.
        // {true, false, true} becomes "True|False|True".
        for (int cnt = 0; cnt < boolArray.Length - 1; ++cnt)
        {
            buffer.Append(boolArray[cnt]).Append("|");
        }

        buffer.Append(boolArray[boolArray.Length - 1]);

        try
        {
            PlayerPrefs.SetString(key, buffer.ToString());
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
            return false;
        }

        return true;
    }

    public static bool[] GetBoolArray(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            // "|"[0] is the '|' char. Convert.ToBoolean accepts "True"/"False" in any case and
            // throws on any other text.
            string[] strArr = PlayerPrefs.GetString(key).Split("|"[0]);
            bool[] boolArr = new bool[strArr.Length];

            for (int cnt = 0; cnt < strArr.Length; ++cnt)
            {
                boolArr[cnt] = Convert.ToBoolean(strArr[cnt]);
            }

            return boolArr;
        }

        // Return empty array.
        return new bool[0];
    }

    public static bool[] GetBoolArray(string key, bool defaultValue, int defaultSize)
    {
        // The defaults apply only when the key is missing; a stored array comes back at its stored
        // length whatever defaultSize is.
        if (PlayerPrefs.HasKey(key))
        {
            return GetBoolArray(key);
        }

        bool[] boolArr = new bool[defaultSize];
        for (int cnt = 0; cnt < defaultSize; ++cnt)
        {
            boolArr[cnt] = defaultValue;
        }

        return boolArr;
    }

    public static bool SetIntArray(string key, params int[] intArray)
    {
        if (intArray.Length == 0)
        {
            return false;
        }

        StringBuilder buffer = new StringBuilder();
        // Same layout as the bool setter, e.g. {3, -1, 20} is stored as "3|-1|20".
        for (int cnt = 0; cnt < intArray.Length - 1; ++cnt)
        {
            buffer.Append(intArray[cnt]).Append("|");
        }

        buffer.Append(intArray[intArray.Length - 1]);

        try
        {
            PlayerPrefs.SetString(key, buffer.ToString());
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
            return false;
        }

        return true;
    }

    public static int[] GetIntArray(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            string[] strArr = PlayerPrefs.GetString(key).Split("|"[0]);
            int[] intArr = new int[strArr.Length];

            for (int cnt = 0; cnt < strArr.Length; ++cnt)
            {
                // Convert.ToInt32 throws on a piece that is not an integer, including the single
                // empty piece from an empty stored string.
                intArr[cnt] = Convert.ToInt32(strArr[cnt]);
            }

            return intArr;
        }

        // return empty array
        return new int[0];
    }

    public static int[] GetIntArray(string key, int defaultValue, int defaultSize)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return GetIntArray(key);
        }

        int[] intArr = new int[defaultSize];
        for (int cnt = 0; cnt < defaultSize; ++cnt)
        {
            intArr[cnt] = defaultValue;
        }

        return intArr;
    }

    public static bool SetFloatArray(string key, params float[] floatArray)
    {
        if (floatArray.Length == 0)
        {
            return false;
        }

        StringBuilder buffer = new StringBuilder();

        // StringBuilder.Append formats floats with the current culture, and GetFloatArray parses
        // them with Convert.ToSingle, which also uses the current culture.
        for (int cnt = 0; cnt < floatArray.Length - 1; ++cnt)
        {
            buffer.Append(floatArray[cnt]).Append("|");
        }

        buffer.Append(floatArray[floatArray.Length - 1]);

        try
        {
            PlayerPrefs.SetString(key, buffer.ToString());
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return false;
        }

        return true;
    }

    public static float[] GetFloatArray(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            string[] strArr = PlayerPrefs.GetString(key).Split("|"[0]);
            float[] fl = new float[strArr.Length];

            for (int cnt = 0; cnt < strArr.Length; ++cnt)
            {
                fl[cnt] = Convert.ToSingle(strArr[cnt]);
            }

            return fl;
        }

        return new float[0];
    }

    public static float[] GetFloatArray(string key, float defaultValue, int defaultSize)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return GetFloatArray(key);
        }

        float[] floatArr = new float[defaultSize];
        for (int cnt = 0; cnt < defaultSize; ++cnt)
        {
            floatArr[cnt] = defaultValue;
        }

        return floatArr;
    }

    public static bool SetStringArray(string key, char separator, params string[] stringArray)
    {
        // Unlike the numeric setters, an empty array removes the key, so a later get returns an
        // empty array or the defaults.
        if (stringArray.Length == 0)
        {
            PlayerPrefs.DeleteKey(key);
            return false;
        }

        try
        {
            // Elements are joined with no escaping, so an element containing the separator comes
            // back as several elements.
            PlayerPrefs.SetString(key, string.Join(separator.ToString(), stringArray));
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return false;
        }

        return true;
    }

    public static bool SetStringArray(string key, params string[] stringArray)
    {
        // Newline is the separator for every overload that takes none.
        if (!SetStringArray(key, "\n"[0], stringArray))
        {
            return false;
        }

        return true;
    }

    public static string[] GetStringArray(string key, char separator)
    {
        if (PlayerPrefs.HasKey(key))
        {
            // An empty stored string splits to one empty element, not to an empty array.
            return PlayerPrefs.GetString(key).Split(separator);
        }

        return new string[0];
    }

    public static string[] GetStringArray(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetString(key).Split("\n"[0]);
        }

        return new string[0];
    }

    public static string[] GetStringArray(string key, char separator, string defaultValue, int defaultSize)
    {
        // As in the other default overloads, a stored value wins and the defaults only fill a
        // missing key.
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetString(key).Split(separator);
        }

        string[] strArr = new string[defaultSize];

        for (int cnt = 0; cnt < defaultSize; ++cnt)
        {
            strArr[cnt] = defaultValue;
        }

        return strArr;
    }

    public static string[] GetStringArray(string key, string defaultValue, int defaultSize)
    {
        return GetStringArray(key, "\n"[0], defaultValue, defaultSize);
    }
}
