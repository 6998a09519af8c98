/*
 * Returns the node stored under a key and throws KeyNotFoundException, naming the key, when the
 * key is absent.
 */
using System;
using System.Collections.Generic;

public static class JSONNodeUtil
{
    public static JSONNode GetNode(String key, Dictionary<string, JSONNode> dict)
    {
        if (dict.ContainsKey(key))
        {
            return dict[key];
        }
        else
        {
            // Raise exception
            throw new KeyNotFoundException("Key '" + key + "' not found in dictionary");
        }

    }
}
