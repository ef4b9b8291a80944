/*
 * Runs the tap target of the production scene. It waits for data and places itself from pixel
 * coordinates. Each tap adds the touch item's production, shows a green floating number, marks an
 * achievement, spawns figures and plays a sound. Update recomputes its height every frame and runs
 * a slide-out and bounce-back when its world y leaves the view range. Long presses shrink it to
 * 90%.
 */
using UnityEngine;
using System.Collections;

public class TouchProd : MonoBehaviour
{
    Animator animator;
    bool isReadyTouch;
    int cntTouch;
    DataManager DM;

    public bool isAutoAddCollision;
    public bool isCameraFollow;
    public float x;
    public float y;
    public float z;

    Vector2 worldPos;
    bool isHide;
    bool isAppear;

    bool isStart;
    bool isArrive;

    Vector3 scale;
    Vector3 miniScale;

    public GameObject kobito;

    static int tap_interstitial_cnt = 0;

    IEnumerator Init()
    {
        // The object is parked far back until data is ready and its position is set.
        transform.position = new Vector3(0, 0, -999);
        DM = SMonoBehaviour<DataManager>.Instance;

        yield return StartCoroutine(DM.Inited());

        // Replacing the collider lets a new BoxCollider2D fit the current sprite.
        if (isAutoAddCollision)
        {
            if (gameObject.GetComponent<BoxCollider2D>() != null)
            {
                Destroy(gameObject.GetComponent<BoxCollider2D>());
            }
            gameObject.AddComponent<BoxCollider2D>();
        }

        // x and y are pixels measured from the top-left. y is subtracted because world y grows
        // upward.
        worldPos = new Vector2(Global.BaseTopLeftX + x / Global.PixelToUnits, Global.BaseTopLeftY - y / Global.PixelToUnits);
        transform.position = new Vector3(worldPos.x, worldPos.y, z);
        scale = transform.localScale;
        miniScale = new Vector3(scale.x * 0.9f, scale.y * 0.9f, scale.z * 1f);
        isReadyTouch = true;
    }

    void Start()
    {
        cntTouch = 0;
        StartCoroutine(Init());
    }

    void Update()
    {
        worldPos = new Vector2(Global.BaseTopLeftX + x / Global.PixelToUnits, Global.BaseTopLeftY - y / Global.PixelToUnits);
        if (isCameraFollow)
        {
            worldPos.y += Camera.main.transform.position.y;
        }
        // Only y and z are updated here; x keeps the value set in Init.
        transform.position = new Vector3(transform.position.x, worldPos.y, z);

        // Below world y -4 the object slides down 50 pixels per frame until it is clamped at 800,
        // after which it counts as hidden.
        if (transform.position.y < -4 && !isHide)
        {
            y += 50;
            if (y > 800)
            {
                y = 800;
                isHide = true;
                isAppear = false;
            }
        }

        // Once hidden and back above -6, it moves up 50 per frame, and after dropping below 450 it
        // turns back and settles at 550. Starting from 800, y runs down to 400 and turns to 450 in
        // that same frame, then goes 500, 550, and 600, which is clamped to 550.
        if (transform.position.y > -6 || isStart)
        {
            if (!isAppear && isHide)
            {
                isStart = true;
                if (!isArrive)
                {
                    y -= 50;
                }
                if (y < 450 || isArrive)
                {
                    isArrive = true;
                    y += 50;
                    if (y > 550)
                    {
                        y = 550;
                        isAppear = true;
                        isHide = false;
                        isStart = false;
                        isArrive = false;
                    }
                }
            }
        }
    }

    void OnLongTouchEnd()
    {
        transform.localScale = scale;
    }

    void OnLongTouch()
    {
        transform.localScale = miniScale;
    }

    void OnTouch()
    {
        if (!isReadyTouch)
            return;

        // A tap ends any press shrink.
        OnLongTouchEnd();

        //数字アニメーション
        double prod = 0;
        // An empty item row ends the tap with no effect.
        if (DM.TableItemAt(DM.TouchprodName).Length <= 0)
            return;
        // Column 4 holds the amount; a failed parse adds 0.
        double.TryParse(DM.TableItemAt(DM.TouchprodName)[4], out prod);
        DM.SetAddProd(prod, true);

        GameObject damageText = SylaRiaFramework.Util.CreateGameObject("Lib/EnemyManager/DamageTemplate", "DamageTemplate", transform);

        SylaRiaFramework.TextData data = new SylaRiaFramework.TextData();
        data.color = Color.green;
        data.pos = new Vector3(transform.position.x + UnityEngine.Random.Range(-0.1f, 0.1f) + 0.5f, transform.position.y + 0.5f, transform.position.z);
        data.mes = "+" + prod;
        data.VeilScene = new string[] { "PurchaseScene", "StatusScene" };

        damageText.SendMessage("Init", data);

        // An achievement at 0 is set to 1; any other value is left alone.
        if (DM.achievement.ContainsKey(DM.TouchprodName))
        {
            if (DM.achievement[DM.TouchprodName] == 0)
            {
                DM.achievement[DM.TouchprodName] = 1;
            }
        }

        cntTouch++;

        // This fires only on the 15th tap in this object's lifetime.
        if(cntTouch == 15)
        {
            SMonoBehaviour<ExplainManager>.Instance.Explain(2);
        }
        // Column 9 gives how many figures spawn, and int.Parse throws on text that is not a
        // number.
        Prod(int.Parse(DM.TableItemAt(DM.TouchprodName)[9]));
        SMonoBehaviour<SoundManager>.Instance.PlaySE(0);
    }

    void OnAnimation()
    {
        animator.SetBool("touch", false);
    }

    /// <summary>
    /// Each clone shares this object's parent, gets a random x within ±2.4 world units, and takes a
    /// variant number below StatusObject's openProd. Its name and first sprite are set before it is
    /// activated.
    /// </summary>
    void Prod(int count)
    {
        for(int i = 0; i < count; i++)
        {
            GameObject cloneKobito = Instantiate(kobito);
            cloneKobito.transform.parent = transform.parent;
            float posX = Random.Range(-2.4f, 2.4f);
            cloneKobito.transform.position = new Vector3(posX, cloneKobito.transform.position.y, cloneKobito.transform.position.z);
            int rand = Random.Range(0, SMonoBehaviour<StatusObject>.Instance.openProd);
            cloneKobito.name = "kobito" + rand;
            cloneKobito.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("ProdScene/TouchProd/DataFile/kobito" + rand + "_0");
            cloneKobito.SetActive(true);
        }
    }
}
