// Stand-in for Boomlagoon JSON (Boomlagoon.JSON.JSONObject), not rebuilt: parses through LitJson.
// GetString gives a string value as it is written in the JSON text, escapes kept (\" stays \"): the
// game strips the backslashes itself before it parses a nested JSON string again (M_AppsFlyer.JsEval,
// IapManager.buildAndroidPayload on a Google Play receipt's "Payload").
using LitJson;
using UnityEngine;

namespace Boomlagoon.JSON
{
    public class JSONObject
    {
        readonly JsonData data;
        JSONObject(JsonData data) { this.data = data; }

        /// <summary>The object in the text, or null when the text is not a JSON object.</summary>
        public static JSONObject Parse(string text)
        {
            try
            {
                JsonData parsed = string.IsNullOrEmpty(text) ? null : JsonMapper.ToObject(text);
                if (parsed != null && parsed.IsObject) return new JSONObject(parsed);
            }
            catch (JsonException) { }
            Debug.Log("[Boomlagoon] not a JSON object: " + text);
            return null;
        }

        /// <summary>The value under the key as written in the JSON text (a string without its quotes), or null when missing.</summary>
        public string GetString(string key)
        {
            if (!data.ContainsKey(key) || data[key] == null) return null;
            JsonData value = data[key];
            return value.IsString ? ((string)value).Replace("\\", "\\\\").Replace("\"", "\\\"") : value.ToJson();
        }
    }
}
