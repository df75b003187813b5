// Replacement of the Boomlagoon JSON library (JSONValue) handing on to Newtonsoft.Json (JToken).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Boomlagoon.JSON
{
    /// <summary>One JSON value: its kind, and the object or array it holds.</summary>
    public class JSONValue
    {
        private readonly JToken token;

        internal JSONValue(JToken token) { this.token = token; }

        public JSONValueType Type
        {
            get
            {
                switch (token.Type)
                {
                    case JTokenType.String: return JSONValueType.String;
                    case JTokenType.Integer:
                    case JTokenType.Float: return JSONValueType.Number;
                    case JTokenType.Object: return JSONValueType.Object;
                    case JTokenType.Array: return JSONValueType.Array;
                    case JTokenType.Boolean: return JSONValueType.Boolean;
                    default: return JSONValueType.Null;
                }
            }
        }

        /// <summary>The object this value holds, or null.</summary>
        public JSONObject Obj { get { JObject o = token as JObject; return o == null ? null : new JSONObject(o); } }

        /// <summary>The array this value holds, or null.</summary>
        public JSONArray Array { get { JArray a = token as JArray; return a == null ? null : new JSONArray(a); } }

        /// <summary>The value as JSON text: strings in quotes.</summary>
        public override string ToString() { return token.ToString(Formatting.None); }
    }
}
