/*
 * Animates one spawned figure. It is launched once toward a point above the stage with a slightly
 * randomized force, shrinks every frame, and after passing its peak and falling low it fades out
 * and is destroyed. Its two animation frames are loaded using its object name.
 */
using UnityEngine;

public class Kobito : MonoBehaviour
{
    public float force;

    Vector3 stagePos = new Vector3(0f, 2f, 0f);
    public GameObject Stage;
    float timer;
    float topY = -100f;
    public bool isTop;
    SpriteRenderer SR;
    Color oldColor;
    float alpha;
    float forceRate;
    string path1;
    string path2;
    Sprite sp1;
    Sprite sp2;
    int cnt = 0;
    float animTimer;

	void Start()
	{
        forceRate = Random.Range(0.8f, 1.0f);
        force = forceRate * force;
		SR = GetComponent<SpriteRenderer>();
        oldColor = SR.color;
        // The horizontal gap is divided by 4, so the launch is mostly upward.
        Vector2 direction = new Vector2((stagePos.x - transform.position.x) / 4, stagePos.y - transform.position.y).normalized;
        GetComponent<Rigidbody2D>().AddForce(new Vector2(direction.x * force, direction.y * force));
        path1 = "ProdScene/TouchProd/DataFile/" + gameObject.name + "_0";
        path2 = "ProdScene/TouchProd/DataFile/" + gameObject.name + "_1";
        sp1 = Resources.Load<Sprite>(path1);
        sp2 = Resources.Load<Sprite>(path2);
    }

	void Update()
	{
        OnAnim();

        // The figure shrinks 1.5% per frame, so the shrink rate depends on the frame rate.
        transform.localScale = new Vector3(transform.localScale.x * 0.985f, transform.localScale.y * 0.985f, transform.localScale.z);
        // topY tracks the highest point reached, and the first frame below it marks the peak as
        // passed.
        if (transform.position.y >= topY)
        {
            topY = transform.position.y;
        }
        else
        {
            isTop = true;
        }

        if (isTop)
        {
            if (transform.position.y <= 1f)
            {
                timer += Time.deltaTime;
                // Alpha falls by 10 per second, so 0.05 seconds gives 0.5 and the figure is gone
                // after about 0.1 seconds.
                alpha = 1 - 10 * timer;
                SR.color = new Color(oldColor.r, oldColor.g, oldColor.b, alpha);
                if (SR.color.a <= 0)
                {
                    Destroy(gameObject);
                }
            }
        }
	}

    void OnAnim()
    {
        animTimer += Time.deltaTime;
        // The two frames swap every 0.3 seconds.
        if (animTimer > 0.3f)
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
