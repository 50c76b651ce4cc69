/*
 * Thin wrapper over Newtonsoft.Json that turns any object into a JSON string and reads a JSON
 * array back as a typed List.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RVS.Utils
{
    /// <summary>
    /// JSON序列化
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// 对象序列化为JSON字符串
        /// </summary>
        public static string SerializeObject(object o)
        {
            return JsonConvert.SerializeObject(o);
        }

        /// <summary>
        /// JSON数组反序列化为列表
        /// </summary>
        public static List<T> DeserializeJsonToList<T>(string json)
        {
            // Input of JSON null yields null, not an empty list.
            return JsonConvert.DeserializeObject<List<T>>(json);
        }
    }
}
