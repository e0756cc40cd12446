/*
 * Exposes the last enabled instance's transform statically and clears it when that instance is
 * disabled.
 */
using UnityEngine;

public class CollectionInfoViewRoot : MonoBehaviour
{

    public static Transform root;

    void OnEnable()
    {
        root = transform;
    }

    void OnDisable()
    {
        if (root == transform)
        {
            root = null;
        }
    }
}
