/*
 * Marks an object with one of four tags: empty, general, double or bullet. It also holds the
 * column index given by DropItemManager and a passCount value.
 */
using UnityEngine;

public class ItemInfo : MonoBehaviour {

    public const string EMPTY_ITEM_TAG = "EmptyItem";
    public const string GENERAL_ITEM_TAG = "GeneralItem";
    public const string DOUBLE_ITEM_TAG = "DoubleItem";
    public const string BULLET_ITEM_TAG = "BulletItem";

    public string itemTag;
    public int colIndex;
    public int passCount;
}
