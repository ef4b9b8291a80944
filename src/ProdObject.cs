/*
 * Moves a sprite from a random x near the right side toward a fixed point near the stage. Once it
 * drops below that height it fades and is destroyed. Meanwhile it flips between two frames loaded
 * by object name.
 */
using UnityEngine;

public class ProdObject : MonoBehaviour
{

	CommonSetting CS;
	CommonSetting SCS;
    public GameObject Stage;
    Vector3 stagePos;
    Vector3 direction;
    Color oldColor;
    string path1;
    string path2;
    int cnt = 0;
    Sprite sp1;
    Sprite sp2;
    SpriteRenderer SR;

    float timer;
    float alpha;
    float animTimer;

    float speed = 5f;

	void Start()
	{
		CS = GetComponent<CommonSetting>();
		CS.x = Random.Range(480f, 500f);
		SCS = Stage.GetComponent<CommonSetting>();
        float b = Random.Range(50f, 51f);
        stagePos = new Vector3(300f, 365f, 0f);
        // The direction is normalized, so speed alone sets the step length. The y target is offset
        // by 43.
        direction = new Vector3((stagePos.x - CS.x), (stagePos.y - CS.y + 43f), 0f).normalized;
        Debug.Log("prod:" + direction.x + "/" + direction.y + "/" + direction.z);
        // Speed is in units per frame, randomized between 2 and 5.
        speed = UnityEngine.Random.Range(2f, 5f);
        oldColor = gameObject.GetComponent<SpriteRenderer>().color;
        path1 = "ProdScene/TouchProd/DataFile/" + gameObject.name + "_0";
        path2 = "ProdScene/TouchProd/DataFile/" + gameObject.name + "_1";
        sp1 = Resources.Load<Sprite>(path1);
        sp2 = Resources.Load<Sprite>(path2);
        SR = GetComponent<SpriteRenderer>();
	}

	void Update()
	{
        Move();
        OnAnim();
	}

    void Move()
    {
        // Below stagePos.y + 41, that is y 406, movement stops and alpha drops by 3.5 per second,
        // reaching zero after about 0.29 seconds.
        if(CS.y < stagePos.y + 41)
        {
            timer += Time.deltaTime;
            alpha = 1 - 3.5f * timer;
            SR.color = new Color(oldColor.r, oldColor.g, oldColor.b, alpha);
            if(SR.color.a <= 0)
            {
                Destroy(gameObject);
            }
            return;
        }

        CS.x += direction.x * speed;
        CS.y += direction.y * speed;
    }

    void OnAnim()
    {
        animTimer += Time.deltaTime;
        // The two frames swap every 0.5 seconds.
        if (animTimer > 0.5f)
        {
            if (cnt % 2 == 0)
            {
                SR.sprite = sp1;
                cnt++;
            }
            else
            {
                SR.sprite = sp2;
                cnt++;
            }
            animTimer = 0;
        }
    }
}
