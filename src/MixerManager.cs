using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Moves the ambient audio mix between its snapshots (Calm, Angry, Scoreboard).
/// </summary>
public class MixerManager : MonoBehaviour
{
    public static MixerManager instance;

    public AudioMixer mixer;

    public string currentSnapshot;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Only a change of snapshot starts a transition, so calling this every frame is cheap.
    /// </summary>
    public static void doTransition(string snapshot, float seconds)
    {
        if (instance == null || instance.currentSnapshot == snapshot)
        {
            return;
        }
        instance.currentSnapshot = snapshot;
        instance.mixer.FindSnapshot(snapshot).TransitionTo(seconds);
    }
}
