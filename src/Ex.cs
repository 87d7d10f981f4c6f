using UnityEngine;

/// <summary>
/// Each brick the blast touches clears the bottom row.
/// </summary>
public class Ex : MonoBehaviour
{

    // Above the screen top the blast is over, and the game can end again.
    void Update()
    {
        if (transform.position.y > 12f)
        {
            DropItemManager.Instance.isFireStart = false;
            Destroy(gameObject);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {

        ItemInfo info = other.gameObject.GetComponent<ItemInfo>();

        if (info != null)
        {


            DropItemManager.Instance.RemoveByEx();
        }
    }

}
