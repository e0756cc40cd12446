/*
 * Merges the meshes of child MeshFilters into one mesh per material name, skipping any object that
 * carries a SkeletonAnimator. Each source object is destroyed, and the merged meshes are placed
 * under a new child named "Combine". Start runs this once.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombineChildren : MonoBehaviour
{
    #region Case의 메모리 최적화 스크립트입니다.

    void Start()
    {
        Combine();
    }

    public void Combine()
    {
        MeshFilter[] meshFilters = gameObject.GetComponentsInChildren<MeshFilter>();
        List<MeshFilter> meshFilterList = new List<MeshFilter>();
        foreach(MeshFilter meshFilter in meshFilters)
        {
            if (meshFilter.GetComponent<SkeletonAnimator>() != null)
                continue;
            meshFilterList.Add(meshFilter);
        }

        MeshFilter[] filters = meshFilterList.ToArray();

        Dictionary<string, Material> materialDic = new Dictionary<string, Material>();
        Dictionary<string, List<CombineInstance>> finalCombineDic = new Dictionary<string, List<CombineInstance>>();

        for (int i = 0; i < filters.Length; i++)
        {
            CombineInstance combine = new CombineInstance();
            combine.mesh = filters[i].mesh;
            // The world matrix bakes each part's position, rotation and scale into the merged
            // vertices.
            combine.transform = filters[i].transform.localToWorldMatrix;
            MeshRenderer render = filters[i].GetComponent<MeshRenderer>();
            Material adding = render.sharedMaterial;
            // Materials are keyed by name, so two different materials with the same name share a
            // group, and the first one seen is used for it.
            if (!materialDic.ContainsKey(adding.name))
            {
                materialDic.Add(adding.name, adding);
            }
            if (finalCombineDic.ContainsKey(adding.name))
                finalCombineDic[adding.name].Add(combine);
            else
            {
                List<CombineInstance> list = new List<CombineInstance>();
                list.Add(combine);
                finalCombineDic[adding.name] = list;
            }
            Destroy(filters[i].gameObject);
        }

        GameObject combineobj;

        // New objects start at the world origin and setting the parent keeps that world pose, so
        // the world-space vertices land in place.
        combineobj = new GameObject("Combine");
        combineobj.transform.parent = transform;
        foreach (var finalPart in materialDic)
        {
            GameObject combineSubObj = new GameObject(finalPart.Key);
            combineSubObj.transform.parent = combineobj.transform;
            MeshFilter filter = combineSubObj.AddComponent<MeshFilter>();
            filter.mesh = new Mesh();
            filter.mesh.CombineMeshes(finalCombineDic[finalPart.Key].ToArray());

            MeshRenderer combineRender = combineSubObj.AddComponent<MeshRenderer>();
            combineRender.sharedMaterial = finalPart.Value;
            combineRender.castShadows = false;
            combineRender.receiveShadows = true;

        }
    }
    #endregion 메모리 최적화 스크립트입니다.
}
