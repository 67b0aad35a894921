using UnityEngine;

/// <summary>
/// The crate that the master drops into the arena; the falling box prefab carries it.
/// </summary>
public class EnvFallingBox : MonoBehaviour
{
}
