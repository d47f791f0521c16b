/*
 * Adds an extension that serializes any object to JSON using Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace Melvelin.Security
{
    internal static class JsonExtensions
    {
        public static string ToJSONString(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
