using UnityEngine;

/// <summary>
/// Takes the bullets that have hit out of play.
/// </summary>
public class BulletManager : MonoBehaviour
{

    private static BulletManager _instance;

    public static BulletManager Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    public void PutBackBullet(GameObject bullet)
    {
        bullet.SetActive(false);
    }
}
