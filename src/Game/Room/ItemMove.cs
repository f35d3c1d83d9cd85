/*
 * Forwards 2D trigger overlaps to callbacks, depending on the other collider's tag: "HitIn" raises
 * AreaInCallBack and "HitBox" raises AreaOutCallBack.
 */
using System;
using UnityEngine;

public class ItemMove : MonoBehaviour
{
    /// <summary>
    /// Hit checks run only while this is true; setting it to false makes the trigger handler return
    /// before any callback.
    /// </summary>
    internal bool mNoCheckHit = true;
    internal Action AreaOutCallBack;
    internal Action AreaInCallBack;

    void Start()
    {

    }

    void Update()
    {

    }

    void OnTriggerStay2D(Collider2D collision)
    {
        if (!mNoCheckHit)
        {
            return;
        }

        // Colliders with any other tag are ignored, and each callback is raised only if one is
        // set.
        if (collision.gameObject.tag == "HitIn")
        {
            if(AreaInCallBack != null)
            {
                AreaInCallBack();
            }
        }
        else if (collision.gameObject.tag == "HitBox")
        {
            if (AreaOutCallBack != null)
            {
                AreaOutCallBack();
            }
        }
    }
}
