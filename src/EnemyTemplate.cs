/*
 * Drives one roaming enemy. Once all data is loaded it reads its weak weapons and timing values
 * from tables, appears at a random point, wanders, and attacks on a timer until its attack budget
 * or lifetime runs out. Each attack asks the EnemyManager for damage and loss values, adds them to
 * running totals, and spawns a red floating number. Timeout and touch both report to the manager
 * through OnDisappear with a status value from tableSomething. A touch also sets the manager's
 * first-break flag and triggers one explanation.
 */
using UnityEngine;
using System.Collections;

public class EnemyTemplate : MonoBehaviour
{
    EnemyManager EM;
    CommonSetting CS;
    DataManager DM;
    SceneCreator SC;

    public float attackTime;
    public int attackCount;
    public int defaultAttackCount;
    public float lifetimer;

    private float attacktimer;

    public string status = string.Empty;
    public string[] weakWeapon;

    public float damage;
    public double destroy;

    public float moveTime = 1f;

    public bool isUpdate;

    public double defaultProd;
    public float defaultEnergy;

    public bool isMove;
    public float moveTimer;
    public float gx;
    public float gy;
    public float sx;
    public float sy;

    public double oneDestroy;

	void Start()
	{
        EM = SMonoBehaviour<EnemyManager>.Instance;
        CS = GetComponent<CommonSetting>();
        SC = SMonoBehaviour<SceneCreator>.Instance;
        DM = SMonoBehaviour<DataManager>.Instance;

        defaultProd = DM.Prod;
        defaultEnergy = DM.energy;

        isUpdate = false;

        StartCoroutine(Init());
    }

    IEnumerator Init()
    {
        while (!DM.isLoadedAll)
            yield return new WaitForSeconds(0.1f);
        
        // Column 8 of the enemy row is split on spaces with empty entries dropped. An empty list
        // falls back to the single entry Touch.
        weakWeapon = DM.TableEnemyAt(gameObject.name)[8].Split(new char[] {' '}, System.StringSplitOptions.RemoveEmptyEntries);

        if(weakWeapon.Length == 0)
        {
            weakWeapon = new string[1];
            weakWeapon[0] = "Touch";
        }

        attacktimer = 0;
        // The attack interval, attack budget and lifetime come from columns 1 to 3 of the Enemy
        // row. The budget is also kept as defaultAttackCount, which Attack passes to the manager
        // and uses to spot the first hit.
        attackTime = float.Parse(DM.tableSomething["Enemy"][1]);
        attackCount = int.Parse(DM.tableSomething["Enemy"][2]);
        lifetimer = float.Parse(DM.tableSomething["Enemy"][3]);
        defaultAttackCount = attackCount;
        isUpdate = true;
        status = "Disappear";
        Appear();
    }

	void Update()
	{
        if (!isUpdate)
            return;

        // The truncated lifetime is a multiple of 10 only in windows such as 20.0 to 20.99 seconds
        // left, or between -1 and 1. Move advances only on those frames, so a move that has
        // started resumes in the next window.
        if ((int)lifetimer % 10 == 0)
        {
            Move();
        }

        lifetimer -= Time.deltaTime;
        if(attackCount > 0)
        {
            // Attacks fire once per attackTime while any budget remains.
            attacktimer += Time.deltaTime;
            if (attacktimer > attackTime)
            {
                Attack();
                attacktimer = 0;
            }
        }

        // This runs on every frame once the lifetime is negative.
        if(lifetimer < 0)
        {
            Disappear();
        }
	}

    public void Appear()
    {
        // The spawn point stays 20 units from each side of the screen. y uses the integer overload
        // of Random.Range, so it is a whole number from 100 to 439.
        CS.x = Random.Range(20f, Global.BaseScreenWidth - 20f);
        CS.y = Random.Range(100, 440);
        CS.z = -50;
        status = "Appear";
    }

    public void Move()
    {
        // A new leg starts at the current position and heads for a random goal.
        if (!isMove)
        {
            moveTimer = 0;
            isMove = true;
            gx = Random.Range(0f, Global.BaseScreenWidth);
            gy = Random.Range(100, 440);
            sx = CS.x;
            sy = CS.y;
        }

        moveTimer += Time.deltaTime;
        // With moveTime at 1 this blends start and goal linearly, so a moveTimer of 0.5 places the
        // enemy midway.
        CS.x = sx * (moveTime - moveTimer) + gx * moveTimer;
        CS.y = sy * (moveTime - moveTimer) + gy * moveTimer;
        CS.z = -50;
        status = "Move";

        if(moveTimer > 1f)
        {
            moveTimer = 0;
            isMove = false;
        }
    }

    public void Attack()
    {
        // These calls use the energy and production captured in Start, not the current values.
        damage += EM.OnDamage(EM.key, defaultAttackCount, defaultEnergy);
        destroy += EM.OnDestroyed(EM.key, defaultAttackCount, defaultProd);
        // Only the first hit sets oneDestroy, so every damage label shows the first hit's loss.
        if (defaultAttackCount == attackCount)
        {
            oneDestroy = destroy;
        }
        attackCount--;

        GameObject damageText = SylaRiaFramework.Util.CreateGameObject("Lib/EnemyManager/DamageTemplate", "DamageTemplate", transform);

        SylaRiaFramework.TextData data = new SylaRiaFramework.TextData();
        data.color = Color.red;
        data.pos = transform.position;
        data.mes = "-" + oneDestroy.ToString("N0");
        data.VeilScene = new string[] { "PurchaseScene", "StatusScene" };

        damageText.SendMessage("Init", data);
    }

    public void Disappear()
    {
        // Before any first break, a timeout sends no report to the manager.
        if (!EM.isFirstBreak)
            return;
        
        status = "Disappear";
        EM.OnDisappear(SMonoBehaviour<DataManager>.Instance.tableSomething["EnemyStatusDestroy"][1], damage, destroy, false);
    }

    public void OnTouch()
    {
        if (SC.nowScene.name != "ProdScene")
            return;

        status = "Defeat";
        EM.OnDisappear(SMonoBehaviour<DataManager>.Instance.tableSomething["EnemyStatusDefeat"][1], damage, destroy, true);

        if (!EM.isFirstBreak)
        {
            EM.isFirstBreak = true;
            SMonoBehaviour<ExplainManager>.Instance.Explain(12);
        }
    }

    /// <summary>
    /// Finds the first owned weapon key contained in str. If that weapon has stock, one unit is
    /// spent and the enemy is defeated the same way as on touch.
    /// </summary>
    bool CheckWeakWeapon(string str)
    {
        string weapon = string.Empty;
        foreach (var data in DM.WeaponNum)
        {
            if (str.IndexOf(data.Key) >= 0)
            {
                weapon = data.Key;
                break;
            }
        }

        if (!DM.WeaponNum.ContainsKey(weapon))
            return false;

        if (DM.WeaponNum[weapon] > 0)
        {
            DM.WeaponNum[weapon]--;
            status = "Defeat";
            EM.OnDisappear(SMonoBehaviour<DataManager>.Instance.tableSomething["EnemyStatusDefeat"][1], damage, destroy, true);

            if (!EM.isFirstBreak)
            {
                EM.isFirstBreak = true;
                SMonoBehaviour<ExplainManager>.Instance.Explain(12);
            }
            return true;
        }
        return false;
    }
}
