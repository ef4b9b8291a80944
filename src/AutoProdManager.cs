/*
 * Builds one row per production entry in the data manager's production table, once that data is
 * ready, by cloning the AutoProd template for each key. Each clone is pushed down 150 units per
 * row, and so are its Add, BG, Meter and Name children. The clone and several children are renamed
 * from the key so that other components can look the entry up by object name. The icon child gets
 * a sprite path chosen from the entry's status.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AutoProdManager : MonoBehaviour
{
    DataManager DM;

    public GameObject AutoProd;

    void Start()
    {
        DM = SMonoBehaviour<DataManager>.Instance;
        StartCoroutine(Init());
    }

    /// <summary>
    /// Row building must wait for DM.Inited because both tableProd and autoprodStatus are read
    /// here.
    /// </summary>
    IEnumerator Init()
    {
        yield return StartCoroutine(DM.Inited());

        int row = 0;
        foreach (var data in DM.tableProd)
        {
            GameObject autoprod = (GameObject)Instantiate(AutoProd);
            // The offset grows with row, so the third row (row 2) sits 300 units below the first.
            autoprod.GetComponent<CommonSetting>().y += 150 * row;
            autoprod.name = data.Key;
            autoprod.transform.parent = transform.parent;
            autoprod.SetActive(true);
            foreach (Transform childTransform in autoprod.transform)
            {
                GameObject child = childTransform.gameObject;

                switch (child.name)
                {
                    case "Add":
                        child.GetComponent<CommonSetting>().y += 150 * row;
                        child.name += data.Key;
                        break;
                    case "AutoProd":
                        child.name = data.Key;
                        // A status of zero or more uses the base icon. A status of -n picks the
                        // upgraded file, so -2 gives the key plus "UP2.png".
                        if (DM.autoprodStatus[data.Key] >= 0)
                        {
                            child.GetComponent<SpriteSetting>().path = "PurchaseScene/TuneUpItem/TuneUpItem/" + data.Key + ".png";
                        }
                        else
                        {
                            child.GetComponent<SpriteSetting>().path = "PurchaseScene/TuneUpItem/TuneUpItem/" + data.Key + "UP" + (-1 * DM.autoprodStatus[data.Key]) + ".png";
                        }
                        break;
                    case "BG":
                        child.GetComponent<CommonSetting>().y += 150 * row;
                        child.name = "BG" + data.Key;
                        break;
                    case "Meter":
                        child.GetComponent<CommonSetting>().y += 150 * row;
                        break;
                    case "Name":
                        child.GetComponent<CommonSetting>().y += 150 * row;
                        break;
                }
            }
            row++;
        }
    }

    void Update()
    {

    }
}
