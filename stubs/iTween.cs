// Stand-in for iTween, the tweening package: MoveTo moves an object in a straight line over the
// given seconds through the frame loop; the easing is not modelled.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { spring }

    Vector3 from, to;
    float time, elapsed;
    bool local;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    // A new move on the same object takes over from the one under way.
    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tween = target.GetComponent<iTween>() ?? target.AddComponent<iTween>();
        tween.local = args["islocal"] is true;
        tween.from = tween.local ? target.transform.localPosition : target.transform.position;
        tween.to = (Vector3)args["position"];
        tween.time = Convert.ToSingle(args["time"]);
        tween.elapsed = 0;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        Vector3 p = from + (to - from) * Math.Min(1, elapsed / time);
        if (local)
        {
            transform.localPosition = p;
        }
        else
        {
            transform.position = p;
        }
        if (elapsed >= time)
        {
            Destroy(this);
        }
    }
}
