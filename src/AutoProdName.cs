/*
 * Labels one production entry as name:count. The name comes from a pipe-separated list in table
 * column 1 and is chosen by the entry's status. The text is empty while the count is zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AutoProdName : MonoBehaviour
{
	string key;
    string[] names;
    DataManager DM;
	TextMesh TM;
    bool isUpdate;

	void Start()
	{
        key = transform.parent.gameObject.name;
		DM = SMonoBehaviour<DataManager>.Instance;
		TM = GetComponent<TextMesh>();
		GetComponent<CommonSetting>().y = transform.parent.GetComponent<CommonSetting>().y + 3;
        // This is read in Start, before the Inited wait, so the table row for this key must
        // already exist.
        names = DM.TableProdAt(key)[1].Split('|');
		StartCoroutine(Init());
	}

	IEnumerator Init()
	{
		yield return StartCoroutine(DM.Inited());
        isUpdate = true;
	}

	void Update()
	{
        if (!isUpdate)
            return;

		if (DM == null)
			return;

        if (!DM.autoprodNum.ContainsKey(key))
            return;

		// For example, "A|B" gives the names A and B, so a status of -1 with 3 owned shows "B:3".
		if (DM.autoprodNum[key] > 0)
		{
            // A status of -n selects names[n] when that index exists; any other status, including
            // positive values, falls back to names[0].
            TM.text = (names.Length >= -1 * DM.autoprodStatus[key] + 1 && -1 * DM.autoprodStatus[key] + 1 > 0) ? names[-1 *DM.autoprodStatus[key]] + ":" + DM.autoprodNum[key].ToString("G") : names[0] + ":" + DM.autoprodNum[key].ToString("G");
		}
		else
		{
			TM.text = string.Empty;
		}
	}
}
