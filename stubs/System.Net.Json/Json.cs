// Stand-in for the old System.Net.Json library, which no package registry serves: the few
// members the project's code calls, kept as views over a Newtonsoft.Json tree.
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Net.Json
{
    // One named member (or the unnamed root) of a JSON text.
    public class JsonObject
    {
        public string Name { get; }
        internal JToken Token;

        internal JsonObject(string name, JToken token)
        {
            Name = name;
            Token = token;
        }

        // A plain value gives the value itself; an object or array gives its collection.
        public virtual object GetValue()
        {
            return Token is JValue v ? v.Value : Wrap(null, Token);
        }

        public override string ToString()
        {
            return Token.ToString(Formatting.None);
        }

        internal static JsonObject Wrap(string name, JToken token)
        {
            if (token is JObject o) return new JsonObjectCollection(name, o);
            if (token is JArray a) return new JsonArrayCollection(name, a);
            return new JsonObject(name, token);
        }
    }

    public class JsonStringValue : JsonObject
    {
        public JsonStringValue(string name, string value) : base(name, new JValue(value)) { }
    }

    public class JsonNumericValue : JsonObject
    {
        public JsonNumericValue(string name, int value) : base(name, new JValue(value)) { }
    }

    public class JsonBooleanValue : JsonObject
    {
        public JsonBooleanValue(string name, bool value) : base(name, new JValue(value)) { }
    }

    public class JsonObjectCollection : JsonObject, IEnumerable<JsonObject>
    {
        JObject Obj => (JObject)Token;

        public JsonObjectCollection() : base(null, new JObject()) { }
        internal JsonObjectCollection(string name, JObject obj) : base(name, obj) { }

        public int Count => Obj.Count;

        public JsonObject this[int index]
        {
            get
            {
                int i = 0;
                foreach (JProperty p in Obj.Properties())
                    if (i++ == index) return Wrap(p.Name, p.Value);
                throw new ArgumentOutOfRangeException(nameof(index));
            }
        }

        // null when there is no member of that name
        public JsonObject this[string name]
        {
            get
            {
                JProperty p = Obj.Property(name);
                return p == null ? null : Wrap(p.Name, p.Value);
            }
        }

        // A member of the same name is replaced in place; a new one goes at the end.
        public void Add(JsonObject item) => Obj[item.Name] = item.Token;

        public IEnumerator<JsonObject> GetEnumerator()
        {
            foreach (JProperty p in Obj.Properties())
                yield return Wrap(p.Name, p.Value);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class JsonArrayCollection : JsonObject
    {
        JArray Arr => (JArray)Token;

        internal JsonArrayCollection(string name, JArray arr) : base(name, arr) { }

        public int Count => Arr.Count;

        public JsonObject this[int index]
        {
            get { return Wrap(null, Arr[index]); }
            set { Arr[index] = value.Token; }
        }
    }

    public class JsonTextParser
    {
        public JsonObject Parse(string text)
        {
            return JsonObject.Wrap(null, JToken.Parse(text));
        }
    }
}
