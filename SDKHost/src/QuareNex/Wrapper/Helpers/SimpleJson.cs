/*
 * Converts between JSON text and plain .NET values through Newtonsoft.Json. SerializeObject writes
 * any object. DeserializeObject parses the text into a JToken tree and rebuilds it through
 * FromToken, so callers only ever see JsonObject, JsonArray and bare scalar values.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuareNex.Wrapper.Helpers
{
    /// <summary>
    /// JSON text to and from plain objects, handed on to Newtonsoft.Json: objects parse into
    /// JsonObject, arrays into JsonArray, numbers into long or double.
    /// </summary>
    public static class SimpleJson
    {
        public static string SerializeObject(object json)
        {
            return JsonConvert.SerializeObject(json);
        }

        public static object DeserializeObject(string json)
        {
            return FromToken(JToken.Parse(json));
        }

        private static object FromToken(JToken token)
        {
            // Works recursively, depth first. Strings, numbers, booleans and null fall to the
            // default branch, which returns the JValue's raw Value, so a JSON null comes back as a
            // C# null.
            switch (token.Type)
            {
                case JTokenType.Object:
                    var jsonObject = new JsonObject();
                    foreach (var property in (JObject)token)
                    {
                        // Each property value is converted before it is stored, so nested objects
                        // become JsonObject at every depth.
                        jsonObject[property.Key] = FromToken(property.Value);
                    }
                    return jsonObject;
                case JTokenType.Array:
                    return new JsonArray(token.Select(FromToken));
                default:
                    return ((JValue)token).Value;
            }
        }
    }

    public class JsonObject : Dictionary<string, object>
    {
    }

    public class JsonArray : List<object>
    {
        public JsonArray(IEnumerable<object> items) : base(items)
        {
        }
    }
}
