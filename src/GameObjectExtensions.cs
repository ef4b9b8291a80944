/*
 * Scene-tree helpers on GameObject and Transform: a name search through descendants, a recursive
 * shift of renderer sorting orders, and a slash-separated path builder.
 */
using UnityEngine;

public static class GameObjectExtensions
{
    public static GameObject FindDeep(this GameObject self, string name, bool includeInactive = false) {
        // Same search as ComponentExtensions.FindDeep, but without a log when nothing matches.
        Transform [] objs = self.GetComponentsInChildren<Transform>(includeInactive);
        foreach (Transform obj in objs)
        {
            if (obj.name == name)
                return obj.gameObject;
        }
        return null;
    }

    //自作でループを組まないと反映順序が変わらないので気をつけて使ってください。
    public static void DeepReflectSortingOrder(this Transform root, int deltaSortingOrder)
    {
        foreach (Transform child in root)
        {

            // Depth-first: descendants are shifted before the child itself, and root itself is
            // never shifted.
            DeepReflectSortingOrder(child, deltaSortingOrder);


            // A SpriteRenderer takes precedence; a MeshRenderer is shifted only on objects without
            // one.
            SpriteRenderer renderer = child.GetComponent<SpriteRenderer>();
            if ( renderer != null ) {
                renderer.sortingOrder += deltaSortingOrder;
            }
            else {
                MeshRenderer mrenderer = child.GetComponent<MeshRenderer>();
                if (mrenderer != null) {
                    mrenderer.sortingOrder += deltaSortingOrder;
                }
            }
        }
    }


	public static string GetPath( this GameObject current ) {
		// Recurses up to the root, so Button under Panel under Canvas gives
		// "/Canvas/Panel/Button", a form GameObject.Find accepts.
		if ( current.transform.parent == null )
			return "/" + current.name;
		return GetPath(current.transform.parent.gameObject) + "/" + current.name;
	}

    public static T FindComponent<T>(this GameObject self, string name,bool includeInactive = false) where T : Component {
        // self.transform is a Component, so this calls ComponentExtensions.FindDeep, which logs
        // when nothing is found.
        GameObject obj = self.transform.FindDeep(name,includeInactive);
        if ( obj == null )return null;
        return obj.GetComponent<T>();
    }
}
