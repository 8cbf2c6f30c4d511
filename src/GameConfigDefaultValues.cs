/*
 * Holds values set on an asset in the editor: the fallback GameConfig, an alternative color, and
 * flags, one of which drives LoadFromInternet.
 */
using UnityEngine;

public class GameConfigDefaultValues : ScriptableObject
{
    [SerializeField]
    private Color    _uncolorizedAlternativeColor;
    [SerializeField]
    private bool     _loadFromInternet;
    [SerializeField]
    private bool     _noLoadFromInternetAnyway;


    [SerializeField]
    private GameConfig defaultGameDefaultConfig;

    public GameConfig DefaultConfig { get { return defaultGameDefaultConfig; } }

    /// <summary>
    /// Returns false only when _noLoadFromInternetAnyway is set.
    /// </summary>
    public bool LoadFromInternet { get { if (_noLoadFromInternetAnyway) return false; else return true; } }

    public Color UncolorizedAlternativeColor { get { return _uncolorizedAlternativeColor; } }
}
