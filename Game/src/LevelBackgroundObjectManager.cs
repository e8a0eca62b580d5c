/*
 * Spawns a background or midground prefab at each configured node at Start, then grows those
 * objects one after another as a level progresses. Reset shrinks everything, fades the background
 * to its zero side and builds a new growth order: the spawned list rotated by a random offset and
 * reversed half the time. LerpToPercentageComplete spreads completion across that order, and full
 * completion triggers the background's growth blend. Texture selection is passed straight to
 * LevelBackground.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LevelBackgroundObjectInstance {
    public bool isBackgroundType;
    public Transform node;
}

public class LevelBackgroundObjectManager: MonoBehaviour {
    static LevelBackgroundObjectManager instance;

    public LevelBackgroundObjectInstance[] backgroundObjectData;

    public GameObject midgroundObjectPrefab;
    public GameObject backgroundObjectPrefab;

    List<LevelBackgroundObject> backgroundObjects = new List<LevelBackgroundObject>();

    List<LevelBackgroundObject> currentBackgroundObjectList;

    void Awake() {
        instance = this;
    }

    void Start() {
        foreach(LevelBackgroundObjectInstance objData in backgroundObjectData) {

            GameObject prefab = objData.isBackgroundType ? backgroundObjectPrefab : midgroundObjectPrefab;

            // The node's rotation is combined with the prefab's own rotation, so the prefab keeps
            // its authored orientation relative to the node.
            GameObject obj = Instantiate(prefab, objData.node.position, objData.node.rotation * prefab.transform.rotation) as GameObject;
            obj.transform.parent = objData.node;
            LevelBackgroundObject script = obj.GetComponent(typeof(LevelBackgroundObject)) as LevelBackgroundObject;

            backgroundObjects.Add(script);
        }
    }

    public static LevelBackgroundObjectManager Instance {
        get {
            return instance;
        }
    }

    public void Reset() {
        if(this == null) {
            return;
        }
        StopCoroutine("LerpToCurrentParametric");
        // Shrinks using the old order before it is replaced; before the first Reset the list is
        // null and nothing is animated.
        SetGrowthForParametric(0);
        LevelBackground.Instance.OnReset();
        currentBackgroundObjectList = new List<LevelBackgroundObject>();

        int numBackgroundObjects = backgroundObjects.Count;
        int objOffset = Random.Range(0, numBackgroundObjects);
        for(int i = 0; i < numBackgroundObjects; i++) {
            int objIndex = Mathfx.ModIndex(i + objOffset, numBackgroundObjects);
            currentBackgroundObjectList.Add(backgroundObjects[objIndex]);
        }

        if(Random.value >= 0.5f) {
            currentBackgroundObjectList.Reverse();
        }
    }

    public void DefaultLevelBackground() {
        LevelBackground.Instance.DefaultBackground();
    }

    public void JumpToLevelBackground(int index) {
        LevelBackground.Instance.JumpToBackground(index);
    }

    public void NextLevelBackground() {
        LevelBackground.Instance.NextBackground();
    }

    public void LerpToPercentageComplete(float t) {
        t = Mathf.Clamp01(t);
        SetGrowthForParametric(t);
    }

    void SetGrowthForParametric(float t) {
        if(currentBackgroundObjectList == null)
            return;
        // Staggers growth. With 4 objects and t = 0.6, growTime 2.4 gives 2.4, 1.4, 0.4 and -0.6,
        // which the children clamp to full, full, 40% and none.
        float growTime = t * currentBackgroundObjectList.Count;
        for(int i = 0; i < currentBackgroundObjectList.Count; i++) {
            if(currentBackgroundObjectList[i] == null) {
                continue;
            }
            currentBackgroundObjectList[i].AnimateToParametric(growTime);
            growTime -= 1.0f;
        }

        // Only a completion of about 1 triggers the background blend; lower values never lerp it
        // back.
        if(Mathfx.Approx(t, 1, 0.0001f)) {
            LevelBackground.Instance.OnFullGrowth();
        }
    }
}
