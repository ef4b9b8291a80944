/*
 * Shows the character for the current level, treating the character status table's keys, in order,
 * as the levels. Each frame, reaching the level's production threshold in column 3 raises the
 * shared DM.charaLevel and swaps the sprite. Below the threshold, the sprite grows with progress
 * toward it. A touch opens a popup with the level's text columns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StatusChara : SMonoBehaviour<StatusChara>
{
    DataManager DM;
    ServerManager SM;
    BoxCollider2D BC2D;
    public bool isUpdate;
    public List<string> key;

    public float diffSize;

    public string path;

	void Start()
	{
        DM = SMonoBehaviour<DataManager>.Instance;
        SM = SMonoBehaviour<ServerManager>.Instance;
        StartCoroutine(Init());
    }

	IEnumerator Init()
	{
		while (!DM.isLoadedAll)
			yield return new WaitForSeconds(0.1f);

        // Keys are listed in table order so that DM.charaLevel can index them. This must finish
        // before isUpdate lets Update run.
        key = new List<string>();
        foreach (var data in DM.tableCharaStatus)
        {
            key.Add(data.Key);
        }

        isUpdate = true;
        gameObject.name = key[DM.charaLevel];
    }

	void Update()
	{
        if (!isUpdate)
            return;
        if (!DM.isLoadedAll)
            return;

        Vector3 size = transform.localScale;
        double need = double.Parse(DM.tableCharaStatus[key[DM.charaLevel]][3]);
        if (DM.Prod >= need)
        {
            // At the last level, the level stays put and the sprite is reapplied on every frame
            // the threshold holds.
            if(DM.charaLevel < DM.tableCharaStatus.Count - 1)
            {
                DM.charaLevel++;
            }
            gameObject.name = key[DM.charaLevel];
            path = "ProdScene/StatusChara/" + gameObject.name + ".png";
            gameObject.GetComponent<SpriteSetting>().SetSprite(path, true, true);
        }
        else
        {
            // Level 0 keeps its scale unchanged.
            if(DM.charaLevel == 0)
            {
                return;
            }
            size = transform.localScale;
            // Scale is diffSize × progress + 1, capped at 2. For example, diffSize 1 at 250 of
            // 1000 gives 1.25.
            size.x = diffSize * (float)(DM.Prod / need) + 1.0f > 2.0f ? 2.0f : diffSize * (float)(DM.Prod / need) + 1.0f;
            size.y = diffSize * (float)(DM.Prod / need) + 1.0f > 2.0f ? 2.0f : diffSize * (float)(DM.Prod / need) + 1.0f;
            transform.localScale = size;
        }
	}

    public void OnTouch()
    {
        // The popup content is column 1, then column 2 on a new line, then an empty entry and the
        // text false.
        string[] mes = new string[] { DM.tableCharaStatus[key[DM.charaLevel]][1], '\n' + DM.tableCharaStatus[key[DM.charaLevel]][2], string.Empty, "false" };
        string iconPath = gameObject.GetComponent<SpriteSetting>().path;
        SMonoBehaviour<PopupInit>.Instance.OnPopupUpdate(mes, iconPath);
    }

    public void ReSet()
    {
        // Resets the shared level to 0 and the sprite to the first entry.
        DM.charaLevel = 0;        
        gameObject.name = key[DM.charaLevel];
        path = "ProdScene/StatusChara/" + gameObject.name + ".png";
        gameObject.GetComponent<SpriteSetting>().SetSprite(path, true, true);
    }
}
