/*
 * Shows the per-second output of one production entry, keyed by its parent object's name, and
 * clears the text while none of that entry is owned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AutoProdMeter : MonoBehaviour
{

	string key;
    DataManager DM;
	TextMesh TM;
    bool isUpdate;

    string meterUnitName = string.Empty;

	void Start()
	{
		key = transform.parent.gameObject.name;
		DM = SMonoBehaviour<DataManager>.Instance;
		TM = GetComponent<TextMesh>();
		// Places the text 3 units below the parent's y.
		GetComponent<CommonSetting>().y = transform.parent.GetComponent<CommonSetting>().y + 3;

        if (SylaRiaFramework.User.languageDir == "la_JP")
        {
            meterUnitName = "秒";
        }
        else
        {
            meterUnitName = "Sec";
        }

		StartCoroutine(Init());
	}

	IEnumerator Init()
	{
		yield return StartCoroutine(DM.Inited());
        // Update does nothing until the data manager reports ready.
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

		if (DM.autoprodNum[key] > 0)
		{
            double mag = 1d;
            int buyCount = 0;
            // The multiplier stays 1 unless a server-bound buy count parses and is reached. In
            // that case a failed parse of the rate leaves it 0.
            if (int.TryParse(SylaRiaFramework.Server.GetBind("debug_" + key + "_buy_cnt", 0), out buyCount))
            {
                if (DM.autoprodNum[key] >= buyCount)
                {
                    double.TryParse(SylaRiaFramework.Server.GetBind("debug_" + key + "_ex_speed_rate", 0), out mag);
                }
            }
            // The rate is table column 6 times speed times count times multiplier. For example,
            // 0.5 × 2 × 3 × 1 gives "3.0/" followed by the unit.
            TM.text = (double.Parse(DM.TableProdAt(key)[6]) * DM.autoprodSpeed[key] * DM.autoprodNum[key] * mag).ToString("N1") + "/" + meterUnitName;
		}
		else
		{
			TM.text = string.Empty;
		}
	}
}
