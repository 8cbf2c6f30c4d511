/*
 * Layer numbers and a mask of the two coloring layers, rebuilt by name on each read.
 */
using UnityEngine;

public class GlobalConstants
{
    public static int CoinLayer => 20;
    public static int AimLayer => 12;
    public static int LevelPartLayer => 14;
    public static int ColorizableMask => LayerMask.GetMask(_colorizableLayers);
    private static string[] _colorizableLayers = new string[] { "ObjectForColoring", "ColorizedObject" };
}
