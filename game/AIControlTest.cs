/*
 * Adds inspector buttons that start and stop the assigned ActionPlayer by hand.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class AIControlTest : MonoBehaviour
{
    public ActionPlayer ap;

    [Button]
    private void run()
    {
        ap.Start();
    }

    [Button]
    private void stop()
    {
        ap.Stop();
    }
}
