/*
 * Receives 2D trigger-enter callbacks but takes no action on them.
 */
using UnityEngine;

public class GeneralController : MonoBehaviour {
    void OnTriggerEnter2D(Collider2D other)
    {

    }
}
