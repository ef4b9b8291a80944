/*
 * Waits until ServerManager reports it is initialized, then sets this object's SpriteRenderer
 * sprite from a path. Unless isCommonSprite or isDynamicSprite is set, the path comes from the
 * hierarchy: a child of another SpriteSetting nests under its parent's path, other children use a
 * folder chosen by the parent's name or the current scene, and a root object uses its own name.
 * SetSprite loads the sprite and can replace the BoxCollider2D.
 */
using UnityEngine;
using System.Collections;

public class SpriteSetting : SMonoBehaviour<SpriteSetting> {
    DataManager DM;
    public bool isPivotCenter = true;
    public bool isAutoAddCollision = true;
    bool isAddSprite = false;
    public bool isDynamicSprite = false;
    public bool isCommonSprite = false;
    public string path;
    Sprite sp;
    void Start () {
        DM = SMonoBehaviour<DataManager>.Instance;
        StartCoroutine( Init () );
    }

    public IEnumerator Init () {
        // Polls every 0.1 seconds until the server is ready.
        while (ServerManager.Instance.isServerInited == false) {
            yield return new WaitForSeconds ( 0.1f );
        }
        
        if ((isCommonSprite || isDynamicSprite) == false) {
            if (transform.parent != null) {
                if (transform.parent.GetComponent<SpriteSetting>() != null) {
                    while (string.IsNullOrEmpty(transform.parent.GetComponent<SpriteSetting>().path)) yield return null;
                    path = transform.parent.GetComponent<SpriteSetting>().path;
                    // Example: parent path "Title/Logo.png" and object "Star" give
                    // "Title/Logo/Star.png". A parent path without .png just gets "/Star.png"
                    // appended.
                    if (path.IndexOf(".png") >= 0) {
                        path = path.Substring(0, path.Length - 4) + "/" + gameObject.name + ".png";
                    } else {
                        path = path + "/" + gameObject.name + ".png";
                    }
                } else {
                    SceneCreator SC = SceneCreator.Instance;
                    // These parent names map to the CommonScene folder and EnemyManager maps to
                    // ProdScene. Any other parent uses the current scene's name as its top folder.
                    if (transform.parent.gameObject.name == "Debugger" ||
                        transform.parent.gameObject.name == "Popup" ||
                        transform.parent.gameObject.name == "Renew" ||
                        transform.parent.gameObject.name == "SceneSelect" ||
                        transform.parent.gameObject.name == "ScoreBoard"
                    ) {
                        path = "CommonScene/" + transform.parent.gameObject.name + "/" + gameObject.name + ".png";
                    } else if (transform.parent.gameObject.name == "EnemyManager") {
                        path = "ProdScene/" + transform.parent.gameObject.name + "/" + gameObject.name + ".png";
                    } else {
                        path = SC.nowScene.name + "/" + transform.parent.gameObject.name + "/" + gameObject.name + ".png";
                    }
                }
            } else {
                path = gameObject.name;
            }
        }
        
        if (GetComponent<SpriteRenderer>() != null) {
            isAddSprite = true;
        }
        // A sprite is set only when a SpriteRenderer exists. For common or dynamic sprites, path
        // must already hold a value.
        if (path != string.Empty && isAddSprite) {
            SetSprite ( path, isPivotCenter, isAutoAddCollision );
        }
    }
    public void SetSprite ( string path, bool isCenter = true, bool isAddCollision = false ) {
        // "Shop/Coin/Icon.png" becomes "Shop/Coin.png".
        path = path.Replace( "/Icon.png", ".png" );
        Vector2 pivot;
        if (isCenter) {
            pivot = new Vector2 ( 0.5f, 0.5f );
        } else {
            // Vector2.up is (0, 1), which puts the pivot at the sprite's top-left corner.
            pivot = Vector2.up;
        }
        gameObject.GetComponent<SpriteRenderer>().sprite = SylaRiaFramework.Util.GetSprite ( path, pivot );
        if ( isAddCollision ) {
            // The old collider is destroyed and a new one is added after the new sprite is
            // assigned.
            if ( gameObject.GetComponent<BoxCollider2D>() != null ) {
                Destroy ( gameObject.GetComponent<BoxCollider2D>() );
            }
            gameObject.AddComponent<BoxCollider2D>();
        }
    }
}
