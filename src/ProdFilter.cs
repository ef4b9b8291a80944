/*
 * Keeps its renderer hidden until the production entry named by the parent object has a count
 * above zero, then shows it; nothing here hides it again.
 */
using UnityEngine;

public class ProdFilter : MonoBehaviour
{
	string key;
    DataManager DM;

	void Start()
	{
		key = transform.parent.gameObject.name;
		DM = SMonoBehaviour<DataManager>.Instance;
		GetComponent<Renderer>().enabled = false;
	}

	void Update()
	{
        if (DM == null)
            return;
        
        if (DM.autoprodNum == null)
            return;

		if (!DM.autoprodNum.ContainsKey(key))
			return;

		if (DM.autoprodNum[key] > 0)
		{
			GetComponent<Renderer>().enabled = true;
		}
	}
}
