using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Eases toward a followed object and copies its z.
/// </summary>
public class Spore : MonoBehaviour
{
	GameObject followObject;
	CommonSetting CS;
	CommonSetting CS2;

	void Start()
	{
		CS = GetComponent<CommonSetting>();

        StartCoroutine(Move());
	}

	public void SetFollow(GameObject follow)
	{
		followObject = follow;
		CS2 = followObject.GetComponent<CommonSetting>();
    }

    IEnumerator Move()
    {
        while(true)
        {
            yield return null;
            if(followObject)
            {
                // Closes 1/20 of the remaining gap each frame, so it slows as it nears the target.
                CS.x += (CS2.x - CS.x) / 20;
                CS.y += (CS2.y - CS.y) / 20;
                CS.z = CS2.z;
            }
        }
    }
}
