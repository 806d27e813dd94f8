/*
 * Loads a language JSON text asset from Resources, chosen by system language (Korean or English),
 * and returns strings by key from its first element.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class JsonManager : MonoBehaviour
{
    public static JsonManager instance;

    public Dictionary<string, JsonData> dic_Data;

    JsonData languageData;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        dic_Data = new Dictionary<string, JsonData>();

        if (Application.systemLanguage == SystemLanguage.Korean)
        {
            Load("Language_KR");
        }
        else
        {
            Load("Language_EN");
        }

        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Parses the asset with LitJson and stores it under "Language"; Dictionary.Add throws if Load
    /// is called a second time on the same instance.
    /// </summary>
    public void Load(string resourceName)
    {
        string readedString = (Resources.Load(resourceName) as TextAsset).ToString();
        JsonData data = JsonMapper.ToObject(readedString);

        dic_Data.Add("Language", data);
    }

    // 텍스트 얻어오기
    public string GetLanguageText(string key)
    {
        return dic_Data["Language"][0][key].ToString();
    }
}
