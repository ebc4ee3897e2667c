using GameAnalyticsSDK;
using UnityEngine;

public class AnalyticsController : MonoBehaviour
{
    private void Awake()
    {
        // Keeps the analytics object alive across scene loads.
        DontDestroyOnLoad(this);
    }

    // Start is called before the first frame update
    private void Start()
    {
        GameAnalytics.Initialize();
    }
}
