using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

namespace GardaTo.Launcher.Services
{
    /// <summary>
    ///     A parsed JSON value. A missing key, or a key asked of anything but an object, gives an empty node
    ///     that reads as the default, so lookups can be chained.
    /// </summary>
    public sealed class JsonNode
    {
        private readonly object _value;

        private JsonNode(object value) => _value = value;

        public static JsonNode Parse(string json) => new JsonNode(new JavaScriptSerializer().DeserializeObject(json));

        public JsonNode this[string key] => new JsonNode(_value is IDictionary<string, object> o && o.TryGetValue(key, out var v) ? v : null);

        public string Str(string def) => _value as string ?? def;

        public bool Bool(bool def) => _value is bool b ? b : def;

        public long Long(long def) => _value is int || _value is long ? Convert.ToInt64(_value) : def;

        /// <summary>An array's elements; none for anything else.</summary>
        public IEnumerable<JsonNode> Items() => (_value as object[] ?? new object[0]).Select(v => new JsonNode(v));
    }
}
