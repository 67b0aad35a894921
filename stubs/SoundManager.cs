// Stand-in for the sound plug-in: nothing is heard, so it logs the sound and where it plays.
using UnityEngine;

public static class SoundManagerExtensionMethods
{
    public static void PlaySound(string soundName, Vector3 position)
    {
        Debug.Log("Sound " + soundName + " at " + position);
    }
}
