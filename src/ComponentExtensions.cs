/*
 * Extension lookups on a Component: FindDeep walks it and its descendants for a name, and
 * FindComponent uses that to fetch a component from the match.
 */
using UnityEngine;

public static class ComponentExtensions
{
	public static GameObject FindDeep(this Component self, string name, bool includeInactive = false) {
        // GetComponentsInChildren includes self, and includes inactive objects only when
        // includeInactive is true. The first name match in that order is returned.
        Transform [] objs = self.GetComponentsInChildren<Transform>(includeInactive);
        foreach (Transform obj in objs)
        {
            if (obj.name == name)
                return obj.gameObject;
        }
        Debug.Log("Find Deep not found:" + name);
        return null;
    }
    

    public static T FindComponent<T>(this Component self, string name, bool includeInactive = false) where T : Component {
        GameObject obj = self.transform.FindDeep(name, includeInactive);
        // When nothing matches, this returns null after FindDeep has logged.
        if (obj == null) return null;
        return obj.GetComponent<T>();
    }
}
