using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This resolve a bug introduced in 5.3.4 and 5.3.5, threads are computed in the wrong order.
/// 
/// Execution Process:
/// - OnEnable - When created or called by the user
    /// - ParticleStopAndClear - Immediately Stops and Clear all particle systems to make sure they are ready
/// - WaitFrame - Waits for a frame to prevent the bug
/// - ParticleStart - Starts all particle systems again
/// </summary>
public class CFX_ShurikenThreadFix : MonoBehaviour
{
	private ParticleSystem[] systems;

	void OnEnable()
	{
		// The array is cached so that WaitFrame restarts exactly the systems that were stopped
		// here.
		systems = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in systems)
		{
			// Passing true stops and clears child systems too, so the effect restarts from empty.
			ps.Stop(true);
			ps.Clear(true);
		}
		StartCoroutine("WaitFrame");
	}

	IEnumerator WaitFrame()
	{
		// Play runs one frame after Stop and Clear, never in the same frame as them.
		yield return null;
		foreach (ParticleSystem ps in systems)
		{
			ps.Play(true);
		}
	}
}
