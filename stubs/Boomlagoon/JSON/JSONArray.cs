// Replacement of the Boomlagoon JSON library (JSONArray) handing on to Newtonsoft.Json (JArray).
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Boomlagoon.JSON
{
    /// <summary>A JSON array of values.</summary>
    public class JSONArray : IEnumerable<JSONValue>
    {
        private readonly JArray array;

        internal JSONArray(JArray array) { this.array = array; }

        /// <summary>The array in text, or null (reported through JSONLogger.Error) for bad text or another kind of value.</summary>
        public static JSONArray Parse(string text)
        {
            JArray a = JSONObject.ParseToken(text, "array") as JArray;
            return a == null ? null : new JSONArray(a);
        }

        public int Length { get { return array.Count; } }

        public JSONValue this[int index] { get { return new JSONValue(array[index]); } }

        public IEnumerator<JSONValue> GetEnumerator()
        {
            foreach (JToken t in array) yield return new JSONValue(t);
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public override string ToString() { return array.ToString(Formatting.None); }
    }
}
