/*
 * spawnObj clones a prefab at a transform's position and rotation as its child. findChildObj
 * searches depth first, checking each child before its subtree, and returns null when nothing
 * matches.
 */
using UnityEngine;

public static class VLab
{
    public static GameObject spawnObj(GameObject prefab, Transform at)
    {
        return Object.Instantiate(prefab, at.position, at.rotation, at);
    }

    public static GameObject findChildObj(Transform root, string name)
    {
        for (int i = 0; i < root.childCount; i++)
        {
            var child = root.GetChild(i);
            if (child.name == name) return child.gameObject;
            var found = findChildObj(child, name);
            if (found != null) return found;
        }
        return null;
    }
}
