// Stand-in for iTween, a third-party tween script: moves or turns an object evenly to a target
// over the given time, frame by frame. A new tween of the same kind replaces the running one.
using System;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private class Tween
    {
        public Vector3 from;
        public Vector3 to;
        public float time;
        public float elapsed;
    }

    private Tween move;
    private Tween turn;

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        Of(target).move = new Tween { from = target.transform.position, to = position, time = time };
    }

    public static void RotateTo(GameObject target, Vector3 eulerAngles, float time)
    {
        Of(target).turn = new Tween { from = target.transform.eulerAngles, to = eulerAngles, time = time };
    }

    private static iTween Of(GameObject target)
    {
        return target.GetComponent<iTween>() ?? target.AddComponent<iTween>();
    }

    private void Update()
    {
        if (move != null)
        {
            transform.position = Step(ref move);
        }
        if (turn != null)
        {
            transform.eulerAngles = Step(ref turn);
        }
    }

    private static Vector3 Step(ref Tween tween)
    {
        tween.elapsed += Time.deltaTime;
        float t = Math.Min(1, tween.elapsed / tween.time);
        Vector3 value = tween.from + (tween.to - tween.from) * t;
        if (t >= 1)
        {
            tween = null;
        }
        return value;
    }
}
