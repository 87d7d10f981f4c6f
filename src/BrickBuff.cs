using UnityEngine;

/// <summary>
/// One pooled brick or particle effect, with the type it was asked for with.
/// </summary>
public class BrickBuff
{
    public GameObject item;
    public int type;
}
