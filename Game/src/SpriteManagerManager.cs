/*
 * Builds one SpriteManager per configured material at startup, each on its own child object and
 * keyed by material name. It keeps the matching settings so ChangeSpriteTo can move a game
 * object's sprite to another material's manager and start its default animation. Instance points
 * at whichever of these components ran Awake last.
 */
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

[System.Serializable]
public class SpriteManagerManagerData
{
    public Material material;
    public int animNumFrames;
    public bool animates = true;
    public int animColumns = 8;
    public int animRows = 8;
    public float animFPS = 30;
    public float worldWidth = 1, worldHeight = 1;

    public Vector2 CellSize
    {
        get { return UVAnimation.CellSizeFromColsRows(animColumns,animRows); }
    }

    public UVAnimation DefaultUVAnimation
    {
        // Each read builds a fresh UVAnimation, so sprites never share its frame position.
        get { return UVAnimation.Factory(Vector2.zero, CellSize, animColumns, animRows, animNumFrames, animFPS ); } 
    }
}

public class SpriteManagerManager : MonoBehaviour
{
    private static SpriteManagerManager instance;

    public SpriteManagerManagerData[] managerData;

    private Dictionary<string, SpriteManager> spriteManagers = new Dictionary<string, SpriteManager>();
    private Dictionary<string, SpriteManagerManagerData> spriteData = new Dictionary<string, SpriteManagerManagerData>();

    public static SpriteManagerManager Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        instance = this;

        foreach (SpriteManagerManagerData smmd in managerData)
        {
            // Null entries are skipped, and an entry whose material name is already used is
            // ignored with a warning.
            if (smmd == null) continue;

            string matName = smmd.material.name;
            if (spriteManagers.ContainsKey(matName))
            {
                Debug.LogWarning("Duplicate material name " + matName, this);
                continue;
            }
            GameObject go = new GameObject("Sprite Manager (" + matName + ")");
            SpriteManager manager = go.AddComponent(typeof(SpriteManager)) as SpriteManager;

            manager.material = smmd.material;

            manager.autoUpdateBounds = true;
            manager.autoUpdateTransforms = true;

            go.transform.parent = transform;

            spriteManagers[matName] = manager;
            spriteData[matName] = smmd;
        }
    }

    public void ChangeSpriteTo(string materialName, GameObject go, ref Sprite sprite)
    {
        // An unknown material name throws KeyNotFoundException from the dictionary indexer, before
        // the old sprite is removed.
        SpriteManager manager = spriteManagers[materialName];
        SpriteManagerManagerData smmd = spriteData[materialName];
        if (sprite != null) sprite.RemoveSelf();
        // The new sprite starts on the atlas cell at UV (0, 0) and spans one cell, which is 0.125
        // by 0.125 for the default 8 by 8 grid.
        sprite = manager.AddSprite(go, smmd.worldWidth, smmd.worldHeight, Vector2.zero, smmd.CellSize);
        if (smmd.animates)
            sprite.PlayAnim(smmd.DefaultUVAnimation);
    }
    
}
