/*
 * Reads an int from a string-keyed object dictionary and returns defaultValue only when the key is
 * absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class DictionaryExtension
{
    public static int GetIntValue(this Dictionary<string,object> dict, string name, int defaultValue = -1)
    {
        object value;
        if (dict.TryGetValue(name, out value))
        {
            // Convert.ToInt32 rounds doubles to even (2.5 gives 2, 3.5 gives 4), parses strings
            // and turns a stored null into 0.
            return Convert.ToInt32(value);
        }
        return defaultValue;
    }
}
