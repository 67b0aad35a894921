// Stand-in for the mesh batching plug-in (rendering): it only keeps whether the meshes are combined.
using System;
using UnityEngine;

public class RuntimeMeshBatcherController : MonoBehaviour
{
    public static RuntimeMeshBatcherController instance;
    public bool initCombined;

    void Awake()
    {
        instance = this;
    }

    public void CombineMeshes()
    {
        initCombined = true;
    }

    public void UncombineMeshes(Action onDone)
    {
        initCombined = false;
        onDone?.Invoke();
    }
}
