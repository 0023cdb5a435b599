using System.Net.Json;

// System.Net.Json 트리를 읽고 쓰는 도우미. 없는 키는 false / 0 / "" 를, 없는 객체나 인덱스는 null 을 돌려준다.
public class MHJsonParser : SingletonA<MHJsonParser>
{
    private MHJsonParser()
    {
    }

    public JsonObject parse(string strText)
    {
        return new JsonTextParser().Parse(strText);
    }

    public JsonObject GetJsonObject(JsonObject json, string key)
    {
        JsonObjectCollection collection = json as JsonObjectCollection;
        if (collection == null)
            return null;
        return collection[key];
    }

    object GetValue(JsonObject json, string key)
    {
        JsonObject item = GetJsonObject(json, key);
        return item == null ? null : item.GetValue();
    }

    public string GetStringValue(JsonObject json, string key)
    {
        object value = GetValue(json, key);
        return value == null ? "" : value.ToString();
    }

    public bool GetBoolValue(JsonObject json, string key)
    {
        object value = GetValue(json, key);
        return value is bool b ? b : value != null && bool.TryParse(value.ToString(), out b) && b;
    }

    public int GetIntegerValue(JsonObject json, string key)
    {
        return (int)GetDoubleValue(json, key);
    }

    public double GetDoubleValue(JsonObject json, string key)
    {
        object value = GetValue(json, key);
        double d;
        if (value == null || !double.TryParse(value.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
            return 0.0;
        return d;
    }

    public string GetArrayValue(JsonObject json, int nIdx)
    {
        JsonArrayCollection array = json as JsonArrayCollection;
        if (array == null || nIdx < 0 || nIdx >= array.Count)
            return null;
        object value = array[nIdx].GetValue();
        return value == null ? null : value.ToString();
    }

    public void SetObjectValue(JsonObject json, string key, string value)
    {
        Set(json, new JsonStringValue(key, value));
    }

    public void SetObjectValue(JsonObject json, string key, int value)
    {
        Set(json, new JsonNumericValue(key, value));
    }

    public void SetObjectValue(JsonObject json, string key, bool value)
    {
        Set(json, new JsonBooleanValue(key, value));
    }

    void Set(JsonObject json, JsonObject item)
    {
        JsonObjectCollection collection = json as JsonObjectCollection;
        if (collection != null)
            collection.Add(item);
    }

    public void SetArrayValue(JsonObject json, int nIdx, string value)
    {
        JsonArrayCollection array = json as JsonArrayCollection;
        if (array != null && nIdx >= 0 && nIdx < array.Count)
            array[nIdx] = new JsonStringValue(null, value);
    }

    public void SetArrayValue(JsonObject json, int nIdx, int value)
    {
        JsonArrayCollection array = json as JsonArrayCollection;
        if (array != null && nIdx >= 0 && nIdx < array.Count)
            array[nIdx] = new JsonNumericValue(null, value);
    }
}
