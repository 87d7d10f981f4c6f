using UnityEngine;

/// <summary>
/// Each brick the blast touches clears the bottom row.
/// </summary>
public class Ex : MonoBehaviour
{

    void OnTriggerEnter2D(Collider2D other)
    {

        ItemInfo info = other.gameObject.GetComponent<ItemInfo>();

        if (info != null)
        {


            DropItemManager.Instance.RemoveByEx();
        }
    }

}
