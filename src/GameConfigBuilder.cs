/*
 * Loads the game configuration as JSON from the URL held by GameManager and keeps the last
 * successfully parsed text in PlayerPrefs under "JsonSettings". When the download or parse fails,
 * it falls back to that cached text, or to the default config's embedded JSON when nothing is
 * cached. It rethrows only when no default config is given.
 */
using UnityEngine;
using System;
using System.Net;

public class GameConfigBuilder
{
    /// <summary>
    /// Builds a client with a fresh cookie container and fixed browser-like request headers; each
    /// call returns a new instance.
    /// </summary>
    private static WebClientEx GetWebClient()
    {
        var webClient = new WebClientEx(new CookieContainer());

        webClient.Headers.Add("User-Agent", "Mozilla/5.0 (Windows NT 6.2; WOW64; rv:22.0) Gecko/20100101 Firefox/22.0");
        webClient.Headers.Add("DNT", "1");
        webClient.Headers.Add("Accept", "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8");
        webClient.Headers.Add("Accept-Encoding", "deflate");
        webClient.Headers.Add("Accept-Language", "en-US,en;q=0.5");

        return webClient;
    }

    public  static GameConfig InitFromWebJson(GameConfig defaultConfig)
    {
        var url = GameManager.Instance.PathsAndUrls.jsonUrl;
        using var client = GetWebClient();
        try
        {
            var jsonText = client.DownloadString(url);
            var gameConfig = JsonUtility.FromJson<GameConfig>(jsonText);
            // Cached only after FromJson returns, so text that fails to parse is never stored.
            PlayerPrefs.SetString("JsonSettings", jsonText);
            return gameConfig;
        }
        catch(Exception e)
        {
            Debug.LogWarning(e);
            if (defaultConfig != null)
                return Default(defaultConfig);
            else
                throw;
        }
    }

    private static GameConfig Default(GameConfig defaultConfig)
    {
        var json = PlayerPrefs.GetString("JsonSettings", defaultConfig.JsonTextData);
        GameConfig gameConfig = JsonUtility.FromJson<GameConfig>(json);
        // Writing the value back means the next fallback finds the key even when the default JSON
        // was used here.
        PlayerPrefs.SetString("JsonSettings", json);
        return gameConfig;
    }
}
