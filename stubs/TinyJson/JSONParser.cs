// Stand-in for the TinyJson package (not served): FromJson and ToJson hand on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace TinyJson
{
    public static class JSONParser
    {
        public static T FromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }

    public static class JSONWriter
    {
        public static string ToJson(this object item)
        {
            return JsonConvert.SerializeObject(item);
        }
    }
}
