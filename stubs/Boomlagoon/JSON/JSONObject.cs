// Replacement of the Boomlagoon JSON library (JSONObject) handing on to Newtonsoft.Json (JObject).
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Boomlagoon.JSON
{
    /// <summary>A JSON object; the getters answer null (0, false) for a key that is absent or holds another kind of value.</summary>
    public class JSONObject
    {
        private readonly JObject obj;

        internal JSONObject(JObject obj) { this.obj = obj; }

        /// <summary>The object in text, or null (reported through JSONLogger.Error) for bad text or another kind of value.</summary>
        public static JSONObject Parse(string text)
        {
            JObject o = ParseToken(text, "object") as JObject;
            return o == null ? null : new JSONObject(o);
        }

        // Reads one JSON value; strings stay strings (no date conversion), extra text is an error.
        internal static JToken ParseToken(string text, string kind)
        {
            try
            {
                using (var reader = new JsonTextReader(new StringReader(text ?? "")))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    JToken token = JToken.ReadFrom(reader);
                    while (reader.Read())
                        if (reader.TokenType != JsonToken.Comment) throw new JsonReaderException("Additional text after the JSON value.");
                    if ((kind == "object" && token.Type == JTokenType.Object) || (kind == "array" && token.Type == JTokenType.Array))
                        return token;
                    JSONLogger.Error("JSON: expected an " + kind + " but found " + token.Type + ": " + text);
                }
            }
            catch (Exception e)
            {
                JSONLogger.Error("JSON: failed to parse " + kind + " (" + e.Message + "): " + text);
            }
            return null;
        }

        public bool ContainsKey(string key) { return obj[key] != null; }

        public JSONValue GetValue(string key)
        {
            JToken t = obj[key];
            return t == null ? null : new JSONValue(t);
        }

        public JSONValue this[string key] { get { return GetValue(key); } }

        public string GetString(string key)
        {
            JToken t = obj[key];
            return t != null && t.Type == JTokenType.String ? (string)t : null;
        }

        public double GetNumber(string key)
        {
            JToken t = obj[key];
            return t != null && (t.Type == JTokenType.Integer || t.Type == JTokenType.Float) ? (double)t : 0;
        }

        public bool GetBoolean(string key)
        {
            JToken t = obj[key];
            return t != null && t.Type == JTokenType.Boolean && (bool)t;
        }

        public JSONObject GetObject(string key)
        {
            JObject o = obj[key] as JObject;
            return o == null ? null : new JSONObject(o);
        }

        public JSONArray GetArray(string key)
        {
            JArray a = obj[key] as JArray;
            return a == null ? null : new JSONArray(a);
        }

        public override string ToString() { return obj.ToString(Formatting.None); }
    }
}
