using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// JSON node. Represents json objects, array or primitives fields
/// </summary>
public class JSONNode
{
    JSONSerializer.JSONNodeType type;
    object jsonValue;

    public JSONSerializer.JSONNodeType Type { get { return this.type; } }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="type">Node type.</param>
    /// <param name="jsonValue">JSON value.</param>
    public JSONNode(JSONSerializer.JSONNodeType type, object jsonValue)
    {
        this.type = type;
        this.jsonValue = jsonValue;
    }
    
    /// <summary>
    /// Sets the node value.
    /// </summary>
    /// <param name="value">Value.</param>
    public void SetValue(object value)
    {
        this.jsonValue = value;
    }

    /// <summary>
    /// Gets the array inside this node
    /// </summary>
    /// <returns>The array.</returns>
    public JSONNode[] GetArray()
    {
        // Throws an InvalidCastException if the value is not a JSONNode array.
        return (JSONNode[])this.jsonValue;
    }
    /// <summary>
    /// Gets the dictionary.
    /// </summary>
    /// <returns>The dictionary.</returns>
    public Dictionary<string, JSONNode> GetDictionary()
    {
        if (this.jsonValue is Dictionary<string, JSONNode>)
        {
            return (Dictionary<string, JSONNode>)this.jsonValue;
        }
        else
        {
            // A new empty dictionary is returned for any other value, so adding entries to it does
            // not change the node.
            return new Dictionary<string, JSONNode>();
        }
    }
    /// <summary>
    /// Gets the float.
    /// </summary>
    /// <returns>The float.</returns>
    public float GetFloat()
    {
        if (jsonValue is string)
        {
            float value = 0;
            // If a string cannot be parsed, the result is 0; the invariant culture keeps "." as
            // the decimal separator.
            float.TryParse(jsonValue.ToString(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value);
            return value;
        }
        if (jsonValue is float)
        {
            if (float.IsNaN((float)jsonValue) || float.IsInfinity((float)jsonValue))
            {
                return 0;
            }
        }
        // Throws for null or other values that cannot be converted; NaN and infinity stored as
        // floats give 0 instead.
        return Convert.ToSingle(this.jsonValue, CultureInfo.InvariantCulture);
    }
    /// <summary>
    /// Gets the int.
    /// </summary>
    /// <returns>The int.</returns>
    public int GetInt()
    {
        if (jsonValue is string)
        {
            int value = 0;
            // A string like "3.5" fails an integer parse and gives 0.
            int.TryParse(jsonValue.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            return value;
        }
        try
        {
            return Convert.ToInt32(this.jsonValue, CultureInfo.InvariantCulture);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return 0;
        }
    }
    /// <summary>
    /// Gets the vector2.
    /// </summary>
    /// <returns>The vector2.</returns>
    public Vector2 GetVector2()
    {
        Vector2 value = Vector2.zero;
        Dictionary<string, JSONNode> dictionary = this.GetDictionary();
        if (dictionary != null)
        {
            if (dictionary.ContainsKey("X"))
            {
                value.x = dictionary["X"].GetFloat();
            }
            if (dictionary.ContainsKey("Y"))
            {
                value.y = dictionary["Y"].GetFloat();
            }
        }

        return value;
    }
    /// <summary>
    /// Gets the string.
    /// </summary>
    /// <returns>The string.</returns>
    public string GetString()
    {
        return this.jsonValue.ToString();
    }

    public byte[] GetBase64()
    {
        var s = this.jsonValue.ToString();
        // A single leading backslash is removed before decoding.
        if (s.Length > 0 && s[0].Equals('\\'))
        {
            s = s.Substring(1);
        }
        byte[] raw;
        try
        {
            raw = Convert.FromBase64String(s);
        }
        catch (Exception e)
        {
            // Bad input returns an empty array and logs the error instead of throwing.
            raw = new byte[0];
            Debug.LogError("Cannot parse: " + s + " to base64. Exception message: " + e.Message);
        }
        return raw;
    }

    /// <summary>
    /// Gets the bool.
    /// </summary>
    /// <returns>The bool.</returns>
    public bool GetBool()
    {
        if (jsonValue is string)
        {
            bool value = false;
            // Only "true" or "false" are accepted, in any letter case; anything else gives false.
            bool.TryParse(jsonValue.ToString(), out value);
            return value;
        }
        else
        {
            return Convert.ToBoolean(this.jsonValue);
        }
    }

    /// <summary>
    /// Gets the object.
    /// </summary>
    /// <returns>The object.</returns>
    public object GetObjectValue()
    {
        return this.jsonValue;
    }

    public override string ToString()
    {
        return jsonValue + " [" + Type + "]";
    }
}
