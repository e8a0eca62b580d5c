/*
 * Caps the frame rate at 60, waits one second, initializes Analytics, then loads scene index 1
 * asynchronously.
 */
using UnityEngine;
using System.Collections;

public class Loading : MonoBehaviour {

    IEnumerator Start() {
        Application.targetFrameRate = 60;
            
        yield return StartCoroutine(DelayedLoadLevel());
    }

    IEnumerator DelayedLoadLevel() {
        yield return new WaitForSeconds(1.0f);
        Analytics.Init();

        Application.LoadLevelAsync(1);
    }
}
