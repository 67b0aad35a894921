// Stand-in for the grid pathfinding plug-in. The stand-in floor has no obstacles, so a path is
// straight: one waypoint a tile to the target.
using System.Collections.Generic;
using UnityEngine;

public class Pathfinder : MonoBehaviour
{
    public static Pathfinder Instance;
    public float Tilesize = 1f;
    public Bounds updatedBounds;

    void Awake()
    {
        Instance = this;
    }

    public void DynamicRaycastUpdate(Bounds bounds)
    {
        updatedBounds = bounds;
    }
}

public class Pathfinding : MonoBehaviour
{
    public List<Vector3> Path { get; } = new List<Vector3>();

    public void FindPath(Vector3 startPosition, Vector3 endPosition)
    {
        Path.Clear();
        float tile = Pathfinder.Instance ? Pathfinder.Instance.Tilesize : 1f;
        float distance = Vector3.Distance(startPosition, endPosition);
        for (float step = tile; step < distance; step += tile)
        {
            Path.Add(startPosition + (endPosition - startPosition) * (step / distance));
        }
        Path.Add(endPosition);
    }
}
