using UnityEngine;

/// <summary>
/// An object to paint: its direct children are the pieces, on the ObjectForColoring layer until
/// a ball colours them.
/// </summary>
public class LevelPartObject : MonoBehaviour
{
    public int ColorizeLeft()
    {
        int layer = LayerMask.NameToLayer("ObjectForColoring");
        int left = 0;
        foreach (Transform piece in transform)
        {
            if (piece.gameObject.layer == layer)
            {
                left++;
            }
        }
        return left;
    }

    /// <summary>
    /// Moves the piece to the ColorizedObject layer in the ball's material; the last piece
    /// finishes the part.
    /// </summary>
    public void Colorize(GameObject piece, Material material)
    {
        piece.SetLayerRecursive(LayerMask.NameToLayer("ColorizedObject"));
        piece.GetComponent<Renderer>().material = material;
        if (ColorizeLeft() == 0)
        {
            GameManager.Instance.OnFinishPart();
        }
    }

    public PartProgress GetProgressReal()
    {
        return new PartProgress(transform.childCount - ColorizeLeft(), transform.childCount);
    }

    public PartProgress GetProgressAsFull()
    {
        return new PartProgress(transform.childCount, transform.childCount);
    }
}
