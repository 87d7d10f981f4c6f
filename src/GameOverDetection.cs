/*
 * Ends the round through DropItemManager.GameOver when anything with an ItemInfo not tagged as a
 * bullet enters this trigger.
 */
using UnityEngine;

public class GameOverDetection : MonoBehaviour {
    void OnTriggerEnter2D(Collider2D other)
    {
        ItemInfo info = other.gameObject.GetComponent<ItemInfo>();

        if (info != null)
        {
            if (!info.itemTag.Equals(ItemInfo.BULLET_ITEM_TAG))
            {
                DropItemManager.Instance.GameOver();
            }
        }
    }
}
