/*
 * Runs stage progression and automatic spawning. After data loads and the Stage/Stage object
 * exists, it builds the level key list, counts open production entries into openProd, and shows
 * the stage sprite from column 6. Each frame it raises DM.charaLevel when DM.Speed reaches column
 * 3 of the current level; a level-up sends server-configured notifications and changes the stage
 * sprite. At random intervals it also spawns a batch of figures, sized by column 5.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StatusObject : SMonoBehaviour<StatusObject>
{
    DataManager DM;
    ServerManager SM;
    SoundManager soundManager;
    public bool isUpdate;
    public List<string> key;
    public GameObject Stage;
    SpriteSetting stageSS;
    SpriteRenderer sr;
    public string path;

    float timer;
    float animTimer;
    int animCnt;

    public int openProd;

    int stageNum;

	void Start()
	{
		DM = SMonoBehaviour<DataManager>.Instance;
        SM = SMonoBehaviour<ServerManager>.Instance;
        soundManager = SMonoBehaviour<SoundManager>.Instance;
        StartCoroutine(Init());
    }

	IEnumerator Init()
	{
		while (!DM.isLoadedAll)
			yield return new WaitForSeconds(0.1f);

        // Polls until the stage object exists, because its sprite components are needed below.
        while(GameObject.Find("Stage/Stage") == null)
        {
            yield return new WaitForSeconds(0.1f);
        }
        Stage = GameObject.Find("Stage/Stage");
        sr = Stage.GetComponent<SpriteRenderer>();
        stageSS = Stage.GetComponent<SpriteSetting>();

        key = new List<string>();
        foreach (var data in DM.tableCharaStatus)
        {
            key.Add(data.Key);
        }

        gameObject.name = key[DM.charaLevel];

        // Entries with status zero or below count as open. openProd then serves as the exclusive
        // upper bound for spawned variant numbers.
        foreach(var data in DM.autoprodStatus)
        {
            if(data.Value <= 0)
            {
                openProd++;
            }
        }
        stageNum = int.Parse(DM.tableCharaStatus[key[DM.charaLevel]][6]);
        stageSS.SetSprite("ProdScene/Stage/Stage" + stageNum + ".png", true, false);
        isUpdate = true;
    }

	void Update()
	{
        if (!isUpdate)
            return;
        if (!DM.isLoadedAll)
            return;
        timer += Time.deltaTime;

        double need = double.Parse(DM.tableCharaStatus[key[DM.charaLevel]][3]);
        // The interval is 1 / column 4 × a random factor from 1 to 10, redrawn every frame. For
        // example, a column 4 of 2 gives 0.5 to 5 seconds.
        float spawnInterval = 1.0f / float.Parse(DM.tableCharaStatus[key[DM.charaLevel]][4]) * Random.Range(1f, 10f);
        if (DM.Speed >= need)
        {
            if (DM.charaLevel < DM.tableCharaStatus.Count - 1)
            {
                DM.charaLevel++;

				Debug.Log(string.Format("CHARA LV CAReward/lv={0}/{1}", SylaRiaFramework.Server.GetBind("careward_key_chara",0), "Stage"+DM.charaLevel));
				// Each notification fires only when "Stage" plus the new level equals the
				// server-bound key.
				if("Stage"+DM.charaLevel == SylaRiaFramework.Server.GetBind("careward_key_chara",0))
				{
					AD_IGAWorks.instance.FirstTimeExperience("NotifyPid");
				}

				Debug.Log(string.Format("CHARA LV TAPJOY/lv={0}/{1}", SylaRiaFramework.Server.GetBind("tapjoy_chara_cpe",0), "Stage"+DM.charaLevel));
				if("Stage"+DM.charaLevel == SylaRiaFramework.Server.GetBind("tapjoy_chara_cpe",0))
				{
					TapjoyLib.instance.NotifyPid(SylaRiaFramework.Server.GetBind("tapjoy_chara_cpe_id",0));
				}

                ChangeSprite();
            }
            gameObject.name = key[DM.charaLevel];
        }
        // Spawning needs at least one AutoProd0 owned. The timer resets only when a batch spawns.
        if (timer > spawnInterval && DM.AutoprodNum["AutoProd0"] > 0)
        {
            AutoProd(int.Parse(DM.tableCharaStatus[key[DM.charaLevel]][5]));
            timer = 0;
        }
	}

    public void ChangeSprite()
    {
        // stageNum 0 is taken as no stage yet, so the level-up sound is skipped.
        if (stageNum != 0)
        {
            soundManager.PlaySE(6);
        }
        
        Destroy(SylaRiaFramework.App.waitingCanvas);

        // A failed parse sets stageNum to 0.
        int.TryParse(DM.tableCharaStatus[key[DM.charaLevel]][6], out stageNum);
        Debug.Log(stageNum);
        // Loads the sprite for the stage of the level just reached.
        stageSS.SetSprite("ProdScene/Stage/Stage" + stageNum + ".png", true, false);
    }

    public void AutoProd(int count)
    {
        for(int i = 0; i < count; i++)
        {
            // When openProd is 0, the integer Random.Range returns 0.
            int rand = Random.Range(0, openProd);
            GameObject prod = Instantiate(Resources.Load("ProdScene/TouchProd/kobito")) as GameObject;
            // The name carries the variant number. The clone's Start runs after this assignment,
            // so any loading by name sees it.
            prod.name = Resources.Load("ProdScene/TouchProd/kobito").name + rand;
            prod.transform.parent = GameObject.Find("ProdScene/TouchProd").transform;
            prod.SetActive(true);
        }
    }
}
