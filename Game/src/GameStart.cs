using UnityEngine;

public class GameStart : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Records the device locale once at startup.
        Analytics.StatRecordCurrentLocale();
    }
}
