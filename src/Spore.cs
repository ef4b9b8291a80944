/*
 * Makes an object trail a target set through SetFollow. Each frame it closes one twentieth of the
 * remaining gap and matches the target's depth.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Spore : MonoBehaviour
{
	GameObject followObject;
	CommonSetting CS;
	CommonSetting followSetting;

	void Start()
	{
		CS = GetComponent<CommonSetting>();

        StartCoroutine(Move());
	}

	public void SetFollow(GameObject follow)
	{
		followObject = follow;
		followSetting = followObject.GetComponent<CommonSetting>();
    }

    IEnumerator Move()
    {
        while(true)
        {
            yield return null;
            // The Unity null check also skips a target that has been destroyed.
            if(followObject)
            {
                // For example, a 100-unit gap shrinks by 5 this frame and by 4.75 the next.
                CS.x += (followSetting.x - CS.x) / 20;
                CS.y += (followSetting.y - CS.y) / 20;
                CS.z = followSetting.z;
            }
        }
    }
}
