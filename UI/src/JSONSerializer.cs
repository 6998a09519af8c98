/*
 * Hand-written JSON reader and writer over a JSONNode tree whose node kinds are listed in
 * JSONNodeType. ParseJSON chooses a path from the first character and calls recursive helpers. The
 * helpers share one string and a position passed by ref; each one moves that position forward and
 * stops on a delimiter, which its caller then steps past. Separate converters build nodes from
 * trees of Dictionary<string, object> and List<object>, classifying the leaves as string, int,
 * float or bool. JSONNodeToString writes a node tree back to text, recursing through arrays and
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Linq;
using System.Globalization;

public class JSONSerializer
{
    public enum JSONNodeType
    {
        Array,
        Dictionary,
        Float,
        Int,
        String,
        Bool
    }

	//Serializing without Reflection
	public static JSONNode ParseJSON(string json)
	{

        JSONNodeType nodeType = JSONNodeType.Array;
        JSONNode jsonNode = new JSONNode(JSONNodeType.Array, new JSONNode[] { });
		Dictionary<string, JSONNode> newDictionary = new Dictionary<string, JSONNode>();

		if (json == "") {
			return jsonNode;
		}

		// Only the first character decides what is parsed: any other first character, including
		// leading whitespace, returns the empty array built above.
		int index = 0;

		//array if starts with '['
		if (json[index] == '[') 
		{
			jsonNode = new JSONNode (JSONNodeType.Array, ParseArray (json, ref index));
		} 
		else if (json [index] == '{') 
		{
			nodeType = JSONNodeType.Dictionary;

			// The whole string is scanned, and ParseKeyValue is called wherever the next character
			// is a quote. For {"a":1} one call reads the whole object and leaves index on the
			// final '}'.
			while (index < json.Length) {

				if(index+1 < json.Length && json[index+1] == '"')
				{

					foreach(var keyValue in ParseKeyValue(json, ref index))
                    {
						// Dictionary.Add throws an ArgumentException on a duplicate key.
						newDictionary.Add(keyValue.Key, keyValue.Value);
					}
				}
				index++;
			}
		}
        
		if (nodeType == JSONNodeType.Dictionary) 
		{
			jsonNode = new JSONNode (JSONNodeType.Dictionary, newDictionary);
		}

		return jsonNode;
	}

	/// <summary>
	/// Called with index on '['. Each element is read starting from the current position, and the
	/// method returns with index on the array's closing ']'.
	/// </summary>
	private static JSONNode[] ParseArray(string json, ref int index)
	{
		List<JSONNode> newArray = new List<JSONNode>();

		index += 1;

		while (index < json.Length) 
		{
			JSONNode currentItem = null;

			if (json [index] == '[') {
				currentItem = new JSONNode (JSONNodeType.Array, ParseArray (json, ref index));
				// Step past the nested array's own ']'.
				index++;
			} else if (json [index] == '{') {
				// ParseKeyValue stops on the object's '}'. The next step moves to the following
				// ',' or ']', which the else branch then reads as an empty token that returns null
				// and is not added.
				currentItem= new JSONNode (JSONNodeType.Dictionary, ParseKeyValue (json, ref index));
			} else {
				// Stepping back one place offsets the +1 that ParseValueObject applies first, so
				// it begins on the element's first character. It stops on the ',' or ']' after the
				// element.
				index -= 1;
				currentItem = ParseValueObject (json, ref index);
			}

			if(currentItem != null)
            {
				newArray.Add (currentItem);
			}

			if (json  [index] == ']') {
				break;
			}

			index++;
		}

		return newArray.ToArray ();
	}

	/// <summary>
	/// Called with index one place before the first key, either on '{' or on the character before
	/// the key's opening quote. A quote starts a key and a ':' starts its value.
	/// </summary>
	private static Dictionary<string, JSONNode> ParseKeyValue(string json, ref int index)
	{
		Dictionary<string, JSONNode> keyValues = new Dictionary<string, JSONNode> ();

		string currentKey = "";

		index += 1;

		while (index < json.Length) 
		{
			if (json [index] == '"') {
				currentKey = ParseKeyString (json, ref index);
			} 
			else if (json [index] == ':') 
			{
				JSONNode value = ParseValueObject (json, ref index);
				// Dictionary.Add throws an ArgumentException if a key appears twice in the same
				// object.
				keyValues.Add (currentKey, value);
				// The object ends only when a value is followed directly by '}'; index is left on
				// that brace.
				if (json  [index] == '}') {
					break;
				}
			}

			index++;
		}

		return keyValues;

	}

	/// <summary>
	/// Reads from just past the opening quote up to the next quote and leaves index on that closing
	/// quote. No escape sequences are processed inside keys.
	/// </summary>
	private static string ParseKeyString(string json, ref int index)
	{
		StringBuilder stringValue = new StringBuilder ();

		index += 1;
		while (index < json.Length) 
		{
			if (json [index] == '"') {
				break;
			}

			stringValue.Append (json [index]);
			index += 1;
		}

		return stringValue.ToString ();
	}

	private static JSONNode ParseValueObject(string json, ref int index)
	{
		JSONNode result = null;

		bool quote = false;
		bool escaped = false;

		StringBuilder stringBuilder = new StringBuilder();

		// Callers place index one before the value, so this step lands on its first character.
		index += 1;

		while (index < json.Length) 
		{

			// The quote state flips on every unescaped '"', so separators inside quoted text do not
			// end the token.
			if (json [index] == '"' && !escaped) 
			{
				quote = !quote;
			}
			// A backslash sets escaped only inside quotes and only if it is not itself escaped. In
			// "a\"b" the inner quote then does not flip the quote state, while in "a\\" the second
			// backslash clears escaped.
			escaped = quote && !escaped && json [index] == '\\';
			if (json [index] == '[' && !quote) 
			{
				// Only spaces, \n and \r are skipped when checking for an empty array. For [] the
				// node is created without recursing, and the scan continues to the separator after
				// it.
				int innerIndex = index + 1;
				while (json [innerIndex] == ' ' || json[innerIndex] == '\n' || json[innerIndex] == '\r') 
				{
					innerIndex++;
				}
				if (json [innerIndex] == ']' && !quote) {
					result = new JSONNode (JSONNodeType.Array, new JSONNode[]{ });
				} else {
					result = new JSONNode (JSONNodeType.Array, ParseArray (json, ref index));
				}
			} 
			else if (json [index] == '{' && !quote) 
			{
				int innerIndex = index + 1;
				while (json [innerIndex] == ' ' || json[innerIndex] == '\n' || json[innerIndex] == '\r') 
				{
					innerIndex++;
				}
				if (json[innerIndex] == '}' && !quote) 
				{
					result = new JSONNode(JSONNodeType.Dictionary, new Dictionary<string, JSONNode>());
				}
				else
				{
					result = new JSONNode (JSONNodeType.Dictionary, ParseKeyValue(json, ref index));
				}
			}
			else if(!quote)
			{
				// Outside quotes, a ',' or a closing bracket or brace ends the token collected so
				// far.
				if(json[index] ==',' || json[index] == ']' || json[index] == '}')
				{
					var token = stringBuilder.ToString().Trim();
					// A quoted token becomes a String with its outer quotes removed and its escape
					// sequences unescaped.
					if (token.StartsWith("\"", StringComparison.Ordinal) && token.EndsWith("\"", StringComparison.Ordinal))
                    {
                        result = new JSONNode(JSONNodeType.String, System.Text.RegularExpressions.Regex.Unescape(token.Substring(1, token.Length - 2)));
                        break;
                    }

					int intValue = 0;
					float floatValue = 0f;
                    bool boolValue = false;

					// Int is tried before Float, so "3" becomes Int and "3.5" becomes Float.
					// "3000000000" is too large for int and so becomes Float.
					if(int.TryParse(token, System.Globalization.NumberStyles.Integer, CultureInfo.InvariantCulture ,out intValue))
					{
                        result = new JSONNode(JSONNodeType.Int, intValue);
                        break;
                    }
                    else if (float.TryParse(token, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out floatValue))
                    {
                        result = new JSONNode(JSONNodeType.Float, floatValue);
                        break;
                    }
                    else if (bool.TryParse(token, out boolValue))
                    {
                        result = new JSONNode(JSONNodeType.Bool, boolValue);
                        break;
                    }
                    else if (token == "null")
                    {
                        // A JSON null is read as an empty String node.
                        result = new JSONNode(JSONNodeType.String, "");
                        break;
                    }
                    else
                    {
						// An unrecognised token ends the scan without changing result. This is how
						// a nested array or object set earlier in the loop is returned once the
						// scan reaches the separator after it; for an unrecognised scalar, result
						// stays null.
						break;
                    }
				}
			}

			stringBuilder.Append (json [index]);

			index += 1;
		}

		// If the string ends before any separator, a scalar value leaves result null.
		return result;
	}

    /// <summary>
    /// Types are matched exactly with GetType, so only Dictionary&lt;string, object&gt; and
    /// List&lt;object&gt; recurse, and every other value goes to ConvertValue. Because GetType is
    /// called on each element, elements must be non-null. The empty string is only a placeholder
    /// until SetValue.
    /// </summary>
    public static JSONNode ConvertListToJSONNode(List<object> list)
    {
        JSONNode jsonNode = new JSONNode(JSONNodeType.Array, "");
        List<JSONNode> nodes = new List<JSONNode>();

        foreach(object obj in list)
        {
            JSONNode node;
            if (obj.GetType() == typeof(Dictionary<string, object>)) // isDict
            {
                node = ConvertDictionaryToJSONNode(obj as Dictionary<string, object>);
                nodes.Add(node);
            }
            else if (obj.GetType() == typeof(List<object>)) //isList
            {
                node= ConvertListToJSONNode(obj as List<object>);
                nodes.Add(node);
            }
            else //primitive
            {
                // ConvertValue returns null for values that are not a string, number or bool, and
                // that null is still added to the array.
                node = ConvertValue(obj);
                nodes.Add(node);
            }


        }
        jsonNode.SetValue(nodes.ToArray());
        return jsonNode;
    }

    public static JSONNode ConvertDictionaryToJSONNode(Dictionary<string, object> dict)
    {
        JSONNode jsonNode = new JSONNode(JSONNodeType.Dictionary, "");

        Dictionary<string, JSONNode> jsonNodeDict = new Dictionary<string, JSONNode>();
        foreach (var kvp in dict)
        {
            if (kvp.Value.GetType() == typeof(Dictionary<string, object>)) // isDict
            {
                JSONNode node = ConvertDictionaryToJSONNode(kvp.Value as Dictionary<string, object>);
                jsonNodeDict.Add(kvp.Key, node);
            }
            else if (kvp.Value.GetType() == typeof(List<object>)) //isList
            {
                JSONNode node = ConvertListToJSONNode(kvp.Value as List<object>);
                jsonNodeDict.Add(kvp.Key, node);
            }
            else //primitive
            {
                JSONNode node = ConvertValue(kvp.Value);
                jsonNodeDict.Add(kvp.Key, node);
            }
        }

        jsonNode.SetValue(jsonNodeDict);
        return jsonNode;
    }

    /// <summary>
    /// Non-string values are classified from their invariant-culture text: 5L gives "5" and becomes
    /// Int, 2.5 becomes Float, and true gives "True" and becomes Bool. Anything else returns null.
    /// </summary>
    private static JSONNode ConvertValue(object valueObject)
    {
        JSONNode jsonNode = null;
        if (valueObject.GetType() == typeof(string)) // 1st try string
        {
            jsonNode = new JSONNode(JSONNodeType.String, valueObject);
        }
        else // all other types must be internally converted to a string. => try to parse them
        {
            int intValue = 0;
            float floatValue = 0f;
            bool boolValue = false;

            if (Int32.TryParse(Convert.ToString(valueObject, CultureInfo.InvariantCulture), System.Globalization.NumberStyles.Integer,
                               CultureInfo.InvariantCulture, out intValue))
            {
                jsonNode = new JSONNode(JSONNodeType.Int, intValue);
            }
            else if (float.TryParse(Convert.ToString(valueObject, CultureInfo.InvariantCulture), System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,
                               CultureInfo.InvariantCulture, out floatValue))
            {
                jsonNode = new JSONNode(JSONNodeType.Float, floatValue);
            }
            else if (bool.TryParse(valueObject.ToString(), out boolValue))
            {
                jsonNode = new JSONNode(JSONNodeType.Bool, boolValue);
            }

        }
        return jsonNode;
    }

	/// <summary>
	/// String values are written between quotes, with backslashes and quotes escaped. Each value is
	/// followed by a line break, which is stripped again unless prettyPrint is set.
	/// </summary>
	public static string JSONNodeToString(JSONNode jsonNode, bool prettyPrint = false)
    {
        // Counts the elements written so far, so that a comma follows every element except the
        // last, in both arrays and dictionaries.
        int counter=0;
        StringBuilder stringBuilder = new StringBuilder();
        switch(jsonNode.Type)
        {
            case JSONNodeType.String:
                stringBuilder.Append("\"" + jsonNode.GetString().Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");
                stringBuilder.AppendLine("");
                break;
            case JSONNodeType.Int:
                stringBuilder.Append(jsonNode.GetInt());
                stringBuilder.AppendLine("");
                break;
            case JSONNodeType.Float:
                stringBuilder.Append(jsonNode.GetFloat().ToString(CultureInfo.InvariantCulture));
                stringBuilder.AppendLine("");
                break;
            case JSONNodeType.Array:
                stringBuilder.AppendLine("[");
                foreach (JSONNode node in jsonNode.GetArray())
                {
                    // For [1,2] this writes "[", "1", ",2" and "]" on separate lines; removing the
                    // line breaks later gives [1,2].
                    stringBuilder.AppendLine(JSONNodeToString(node, prettyPrint));
                    if (counter < jsonNode.GetArray().Length - 1) // prevent json trailing comma which is not allowed
                    {
                        stringBuilder.Append(",");
                    }
                    counter++;
                }
                stringBuilder.AppendLine("]");
                break;
            case JSONNodeType.Dictionary:
                stringBuilder.AppendLine("{");
                foreach (KeyValuePair<string, JSONNode> kvp in jsonNode.GetDictionary())
                {
                    if (kvp.Value.Type == JSONNodeType.Array || kvp.Value.Type == JSONNodeType.Dictionary) // line break after the key for array / dictionary values
                    {
                        // Keys are written exactly as stored, without surrounding quotes; array
                        // and object values start on a new line.
                        stringBuilder.AppendLine(kvp.Key + " : ");
                    }
                    else
                    {
                        stringBuilder.Append(kvp.Key + " : ");
                    }
                    stringBuilder.Append(JSONNodeToString(kvp.Value, prettyPrint));
                    if (counter < jsonNode.GetDictionary().Count - 1) // prevent trailing comma in last list item (not allowed by JSON)
                    {
                        stringBuilder.Append(",");
                    }
                    counter++;
                }
                stringBuilder.AppendLine("}");
                break;
            case JSONNodeType.Bool:
                stringBuilder.Append(jsonNode.GetBool() ? "true" : "false");
                stringBuilder.AppendLine("");
                break;
        }

        string result = stringBuilder.ToString();
        if (!prettyPrint) // remove newlines
        {
            // Every break added by AppendLine is Environment.NewLine, so this removes all of them.
            result = result.Replace(Environment.NewLine, "");
        }

        return result;
    }
}
