using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A place where players, box bots and falling crates appear.
/// </summary>
public class SpawnPoint : MonoBehaviour
{
    /// <summary>
    /// Holds the enabled spawn points, each at most once, kept by OnEnable and OnDisable.
    /// </summary>
    public static List<SpawnPoint> points = new List<SpawnPoint>();

    // Points closer than this to a living player are not isolated.
    const float isolatedDistance = 10f;

    void OnEnable()
    {
        if (!points.Contains(this))
        {
            points.Add(this);
        }
    }

    void OnDisable()
    {
        if (points.Contains(this))
        {
            points.Remove(this);
        }
    }

    /// <summary>
    /// Distance to the nearest living player; with none alive every point is infinitely far.
    /// </summary>
    float DistanceToLivingPlayers()
    {
        float nearest = float.MaxValue;
        for (int i = 0; i < CPlayerManager.playersList.Count; i++)
        {
            if (!CPlayerManager.playersList[i].Dead)
            {
                nearest = System.Math.Min(nearest, Get.DistanceTo(transform, CPlayerManager.playersList[i].transform));
            }
        }
        return nearest;
    }

    /// <summary>
    /// The point farthest from the living players.
    /// </summary>
    public static SpawnPoint GetIsolatedSpawnPoint()
    {
        SpawnPoint isolated = points[0];
        for (int i = 1; i < points.Count; i++)
        {
            if (points[i].DistanceToLivingPlayers() > isolated.DistanceToLivingPlayers())
            {
                isolated = points[i];
            }
        }
        return isolated;
    }

    /// <summary>
    /// The floor under the point, raised by height; the point itself when no floor is below.
    /// </summary>
    public Vector3 GetGroundPosition(float height)
    {
        RaycastHit hit;
        Vector3 ground = Physics.Raycast(transform.position, -Vector3.up, out hit, 100f) ? hit.point : transform.position;
        return ground.Above(height);
    }

    /// <summary>
    /// The floor under a random point away from the living players, or under any random point
    /// when none is.
    /// </summary>
    public static Vector3 GetRealRandomIsolatedFloorPos()
    {
        List<SpawnPoint> isolated = points.FindAll(p => p.DistanceToLivingPlayers() >= isolatedDistance);
        if (isolated.Count == 0)
        {
            isolated = points;
        }
        return isolated[Random.Range(0, isolated.Count)].GetGroundPosition(0f);
    }
}
