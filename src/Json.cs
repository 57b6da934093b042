using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace TalteVik.Client {
    // 解析 locales/*.json：交给框架自带的 JavaScriptSerializer。
    internal static class Json {
        /// <summary>
        /// Parses the text of one JSON object. Throws when the text is not valid JSON or not an
        /// object, such as an array or a bare string.
        /// </summary>
        public static Dictionary<string, object> ParseObject(string text) {
            return (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(text);
        }
    }
}
