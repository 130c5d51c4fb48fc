using System.Text.Encodings.Web;
using System.Text.Json;

namespace Zallabex.Droid
{
    /// <summary>
    /// JSON text for the backend and for answers kept as JSON lists: strings as JSON strings,
    /// numbers as numbers, lists as arrays and dictionaries as objects.
    /// </summary>
    public static class SimpleJson
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string SerializeObject(object json)
        {
            return JsonSerializer.Serialize(json, options);
        }

        public static object DeserializeObject(string json)
        {
            return JsonSerializer.Deserialize<object>(json, options);
        }

        public static T DeserializeObject<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }
}
