// Stand-in for the game engine (Unity): the components that the scripts use, its flat-floor
// physics, the audio mixer and scene loading. Nothing is drawn or heard.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
    }

    /// <summary>
    /// The stand-in world is an endless flat floor at height 0 on layer 0 (Default).
    /// </summary>
    public static class Physics
    {
        static Collider floor;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = -1)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            float distance = origin.y / -d.y;
            if ((layerMask & 1) == 0 || d.y >= 0f || origin.y < 0f || distance > maxDistance)
            {
                return false;
            }
            if (!floor)
            {
                floor = new GameObject("Floor").AddComponent<Collider>();
            }
            hitInfo.point = origin + d * distance;
            hitInfo.normal = Vector3.up;
            hitInfo.collider = floor;
            return true;
        }

        /// <summary>
        /// A sphere meets the floor first with its lowest point, so the cast is a ray from there.
        /// </summary>
        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = -1)
        {
            Vector3 lowest = (point1.y < point2.y ? point1 : point2) - Vector3.up * radius;
            return Raycast(lowest, direction, out hitInfo, maxDistance, layerMask);
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        // Moves the object, never below the floor.
        public void Move(Vector3 motion)
        {
            Vector3 position = transform.position + motion;
            position.y = Math.Max(position.y, radius - center.y);
            transform.position = position;
        }
    }

    public class Renderer : Component
    {
        public Bounds bounds;
    }

    public class ParticleSystem : Component
    {
        // Plays on awake, as the engine's default.
        public bool isPlaying = true;

        public void Play(bool withChildren)
        {
            isPlaying = true;
        }

        public void Stop(bool withChildren)
        {
            isPlaying = false;
        }

        // No particles are drawn here, so there are none to clear.
        public void Clear(bool withChildren)
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1f;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            return new AudioMixerSnapshot { name = name };
        }
    }

    public class AudioMixerSnapshot : Object
    {
        public void TransitionTo(float timeToReach)
        {
            Debug.Log("Audio mix: " + name + " in " + timeToReach + " s");
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // Scenes are not written: loading one only names it.
    public static class SceneManager
    {
        internal static string activeScene = "Boxes";

        public static void LoadScene(string sceneName)
        {
            Debug.Log("Loading scene " + sceneName);
            activeScene = sceneName;
        }
    }
}
