// Stand-in for the coroutine plug-in (More Effective Coroutines): a component that runs processes.
// The first step runs at once; a yielded number is the game time to resume at.
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public class Timing : MonoBehaviour
    {
        readonly List<IEnumerator<float>> processes = new List<IEnumerator<float>>();

        public void RunProcess(IEnumerator<float> process)
        {
            if (process.MoveNext())
            {
                processes.Add(process);
            }
        }

        public void StopAll()
        {
            processes.Clear();
        }

        void Update()
        {
            foreach (IEnumerator<float> process in processes.ToArray())
            {
                if (Time.time >= process.Current && processes.Remove(process))
                {
                    RunProcess(process);
                }
            }
        }
    }
}
