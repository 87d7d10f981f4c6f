using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools the bricks and the particle effects. Type 0, 1 and 2 are the empty, general and double
/// bricks; -2 and -3 are the effects of a cleared general and double brick.
/// </summary>
public class BrickFactory : MonoBehaviour
{

    private static BrickFactory _instance;

    public static BrickFactory Instance
    {
        get
        {
            return _instance;
        }
    }

    public GameObject generalEffect;
    public GameObject doubleEffect;

    private List<BrickBuff> pool = new List<BrickBuff>();

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    public BrickBuff GetOne(int type, Vector3 position)
    {
        for (int i = 0; i < pool.Count; i++)
        {
            BrickBuff buff = pool[i];
            if (buff.type == type && !buff.item.activeSelf)
            {
                buff.item.transform.position = position;
                buff.item.SetActive(true);
                return buff;
            }
        }

        BrickBuff brick = new BrickBuff();
        brick.type = type;
        brick.item = Instantiate(GetPrefab(type), position, Quaternion.identity);
        pool.Add(brick);

        return brick;
    }

    private GameObject GetPrefab(int type)
    {
        if (type == 1)
        {
            return DropItemManager.Instance.generalItem;
        }
        else if (type == 2)
        {
            return DropItemManager.Instance.doubleItem;
        }
        else if (type == -2)
        {
            return generalEffect;
        }
        else if (type == -3)
        {
            return doubleEffect;
        }

        return DropItemManager.Instance.emptyItem;
    }

    public void PutBack(BrickBuff buff)
    {
        buff.item.SetActive(false);
    }

    public void ResetItem()
    {
        for (int i = 0; i < pool.Count; i++)
        {
            PutBack(pool[i]);
        }
    }
}
