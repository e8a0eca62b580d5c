/*
 * Gathers static helpers used across the game: resetting the save, random picks and an in-place
 * shuffle, layer and component utilities, debug drawing gated by a flag, HSV-to-RGB conversion,
 * and wrappers for native calls. The TryExternalCall overloads run a delegate and rethrow a
 * missing-library or missing-entry-point error only when DoDeviceSpecificThings returns true. As
 * written it returns false, so those errors are swallowed. The debug drawing methods do nothing
 * until DebugDraw is set.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Util
{
	public const string EndlessSaveGameLevelKey = "EndlessSaveGameLevel";
	public const string ChallengeCheckpointSaveGameKey = "ChallengeCheckpoint";
	public const string AchievementUpdateFromSave = "AchievementUpdateFromSave";
	private static bool debugDraw = false;
	
    public static void ResetSaveGame()
    {
        PlayerPrefs.DeleteAll();
        // After every pref is deleted, the high score manager's object is destroyed, so
        // HighScoreManager.Instance must exist at this point.
        DestroyGameObject(HighScoreManager.Instance.gameObject);
    }
	
	public static bool DebugDraw {
		get { return debugDraw; }
		set { debugDraw = value; }
	}

    /// <summary>
    /// Fisher-Yates shuffle: it walks from the end and swaps each slot with a random slot at or
    /// below it.
    /// </summary>
    public static void Shuffle<T>(List<T> array)
    {
        int curIndex = array.Count;
        while (curIndex > 1)
        {
            --curIndex;

            // The int overload of Random.Range excludes its maximum, so curIndex + 1 lets an
            // element stay put. With three items, curIndex takes the values 2 and then 1.
            int randIndex = Random.Range(0, curIndex + 1);
            T swap = array[randIndex];
            array[randIndex] = array[curIndex];
            array[curIndex] = swap;
        }
    }

    public static T RandomElement<T>(List<T> array)
    {
        // The int Range excludes Count, so every index can be picked, and an empty list has none
        // to return.
        return array[Random.Range(0, array.Count)];
    }

    public static T RandomArrayElement<T>(T[] array)
    {
        return array[Random.Range(0, array.Length)];
    }

    public static void SetLayerRecursively(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform t in go.transform)
        {
            SetLayerRecursively(t.gameObject, layer);
        }
    }

    /// <summary>
    /// cachedT is filled only while it is still null, so repeated calls cost a single lookup, and a
    /// null owner resets the cache to null.
    /// </summary>
    public static void GetComponentIfNull<T>(MonoBehaviour that, ref T cachedT) where T : Component
    {
        if (that == null)
        {
            cachedT = null;
            return;
        }

        if (cachedT == null)
        {
            cachedT = that.GetComponent(typeof(T)) as T;
            if (cachedT == null)
            {
                Debug.LogWarning("GetComponent of type " + typeof(T) + " failed on " + that.name, that);
            }
        }
    }

    public static void DestroyGameObject(GameObject go)
    {
        Object.Destroy(go);
    }

    public static string VectorString(Vector3 vec)
    {
        return "( " + vec.x + ", " + vec.y + ", " + vec.z + " )";
    }

    public static void DebugDrawBoxAround(Vector3 point, float debugLineDiff)
    {
        if (!DebugDraw)
            return;

        // These four lines draw the edges of a square in the XY plane, with half-size
        // debugLineDiff, centred on point.
        Debug.DrawLine(point + new Vector3(debugLineDiff, debugLineDiff, 0), point + new Vector3(-debugLineDiff, debugLineDiff, 0));
        Debug.DrawLine(point + new Vector3(debugLineDiff, debugLineDiff, 0), point + new Vector3(debugLineDiff, -debugLineDiff, 0));
        Debug.DrawLine(point + new Vector3(-debugLineDiff, -debugLineDiff, 0), point + new Vector3(-debugLineDiff, debugLineDiff, 0));
        Debug.DrawLine(point + new Vector3(-debugLineDiff, -debugLineDiff, 0), point + new Vector3(debugLineDiff, -debugLineDiff, 0));		
    }

    public static void DebugDrawLine(Vector3 start, Vector3 end)
    {
        if (!DebugDraw)
            return;

        Debug.DrawLine(start, end);
    }

	public static bool Contains<T>(this T[] array, T obj) {
		// Linear search that returns true when any element's Equals matches obj.
		return System.Array.FindIndex(array, x => x.Equals(obj)) != -1;
	}

    public static Color HSVAtoRGBA(float h, float s, float v, float a)
    {
        // The % operator keeps the sign of a negative hue, so Max sends it to 0 instead of
        // wrapping: -30 becomes 0, not 330.
        h = Mathf.Max(0, h % 360.0F);
        s = Mathf.Clamp01(s);
        v = Mathf.Clamp01(v);
        float r, g, b;

        // With zero saturation the color is grey, and every channel equals the value.
        if (s == 0)
        {
            r = g = b = v;
            return new Color(r, g, b, a);
        }

        // The hue wheel is split into six 60-degree sections. Example: h=90 and s=v=1 give section
        // 1, remainder 0.5, p=0, q=0.5 and t=0.5, so the color is (0.5, 1, 0).
        h /= 60.0F;
        int section = (int) (Mathf.Floor(h));
        float remainder = h - section;
        float p = v * (1 - s);
        float q = v * (1 - s * remainder);
        float t = v * (1 - s * (1 - remainder));

        switch(section)
        {
            case 0:
                r = v;
                g = t;
                b = p;
                break;
            case 1:
                r = q;
                g = v;
                b = p;
                break;
            case 2:
                r = p;
                g = v;
                b = t;
                break;
            case 3:
                r = p;
                g = q;
                b = v;
                break;
            case 4:
                r = t;
                g = p;
                b = v;
                break;
            case 5:
                r = v;
                g = p;
                b = q;
                break;
            // Reached only when section falls outside 0 to 5; after logging, it uses the same
            // mapping as section 5.
            default:
                Debug.LogError("Unhandled case 6 for HSV " + h + " " + s + " " + v);
                r = v;
                g = p;
                b = q;
                break;
        }
        return new Color(r, g, b, a);
    }

    public static bool DoDeviceSpecificThings()
    {
        return false;
    }

    /// <summary>
    /// Decides whether native-call errors propagate, and simply returns DoDeviceSpecificThings.
    /// </summary>
    private static bool ShouldRethrow()
    {
        return DoDeviceSpecificThings();
    }

    /// <summary>
    /// Only these two exceptions are intercepted, so anything else f throws still propagates.
    /// </summary>
    public static void TryExternalCall(ExternalFunc f)
    {
        try
        {
            f();
        }
        catch (System.EntryPointNotFoundException)
        {
            // A bare throw rethrows and keeps the original stack trace.
            if (ShouldRethrow())
                throw;
        }
        catch (System.DllNotFoundException)
        {
            if (ShouldRethrow())
                throw;
        }
    }

    public static void TryExternalCall<T1>(ExternalFunc<T1> f, T1 p1)
    {
        try
        {
            f(p1);
        }
        catch (System.EntryPointNotFoundException)
        {
            if (ShouldRethrow())
                throw;
        }
        catch (System.DllNotFoundException)
        {
            if (ShouldRethrow())
                throw;
        }
    }

    public static void TryExternalCall<T1, T2>(ExternalFunc<T1, T2> f, T1 p1, T2 p2)
    {
        try
        {
            f(p1, p2);
        }
        catch (System.EntryPointNotFoundException)
        {
            if (ShouldRethrow())
                throw;
        }
        catch (System.DllNotFoundException)
        {
            if (ShouldRethrow())
                throw;
        }
    }
    
	/// <summary>
	/// These delegate shapes let TryExternalCall accept calls with zero, one or two arguments.
	/// </summary>
	public delegate void ExternalFunc();
    
	public delegate void ExternalFunc<T1>(T1 p1);

    public delegate void ExternalFunc<T1, T2>(T1 p1, T2 p2);
}
