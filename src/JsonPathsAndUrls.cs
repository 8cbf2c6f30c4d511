/*
 * Editor-created asset holding a config name, a JSON URL and a save path.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "JsonPathsAndUrls", menuName = "SylaLia/JsonPathsAndUrls", order = 0)]
public class JsonPathsAndUrls : ScriptableObject
{
    public string configName;
    public string jsonUrl;
    public string jsonSavePath;
}
