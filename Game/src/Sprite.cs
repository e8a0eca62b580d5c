/*
 * Represents one textured quad inside a SpriteManager's shared mesh. The manager gives each sprite
 * slices of the shared vertex, UV and colour arrays through SetBuffers; the sprite writes its four
 * corners into them and asks the manager to push the change. SetSize and offset give local
 * corners, which Transform maps through the client object's transform into world space. StepAnim
 * takes elapsed time and moves lowerLeftUV through a UVAnimation, rewriting the UVs after each
 * step. SetBuffers must run before Initialize, SetColor or Transform, because those index the
 * shared arrays.
 */
using System.Collections.Generic;
using UnityEngine;

using Debug = UnityEngine.Debug;


public class Sprite
{
    public delegate void AnimCompleteDelegate();

    /// <summary>
    /// Bottom-left corner of the sprite's atlas cell in UV space; animation frames overwrite it
    /// through GetNextFrame.
    /// </summary>
    private Vector2 lowerLeftUV;
    private Vector2 uvDimensions;

    private SpriteManager manager;

    private Vector3[] meshVerts;
    private Vector2[] meshUVs;
    private Color[] meshColors;

    private Transform clientTransform;

    private int drawLayer;

    /// <summary>
    /// Added to every local corner before the client transform is applied, so a change only takes
    /// effect on the next SetSize.
    /// </summary>
    public Vector3 offset = Vector3.zero;

    // The following are mesh indices, since each sprite uses 4 vertices
    private Vector3 v1, v2, v3, v4;
    private int mv1, mv2, mv3, mv4;
    private int uv1, uv2, uv3, uv4;
    public int meshIndex1 { get { return mv1; } }
    public int meshIndex2 { get { return mv2; } }
    public int meshIndex3 { get { return mv3; } }
    public int meshIndex4 { get { return mv4; } }

    private int cv1, cv2, cv3, cv4;

    private UVAnimation currentAnimation = null;
    private bool isAnimating = false;
    private AnimCompleteDelegate animCompleteDelegate;
    /// <summary>
    /// Time gathered toward the next frame; it keeps the remainder after whole frames are consumed,
    /// and it does not grow while paused because StepAnim returns early.
    /// </summary>
    private float timeSinceLastFrame;
    private float timeBetweenAnimFrames;
    private int framesToAdvance;

    public Sprite(SpriteManager manager)
    {
        this.manager = manager;
        offset = Vector3.zero;
    }

    public UVAnimation CurrentAnimation { get { return currentAnimation; } }

    public int DrawLayer
    {
        get
        {
            return this.drawLayer;
        }
        set
        {
            this.drawLayer = value;    
        }
    }

    public void Clear()
    {
		// The quad is collapsed before clientTransform is cleared, because SetSize calls
		// Transform, and Transform removes the sprite from its manager when the transform is null.
		SetSize( 0.0f, 0.0f, SpriteManager.SpritePlane.XY );
        this.clientTransform = null;
        this.SetColor(Color.white);
        this.offset = Vector3.zero;
        PauseAnim();
        currentAnimation = null;
        animCompleteDelegate = null;
    }

    public void Initialize(GameObject client, Vector2 lowerLeftUV, Vector2 uvDimensions)
    {
        this.clientTransform = client.transform;
        this.lowerLeftUV = lowerLeftUV;
        this.uvDimensions = uvDimensions;
        this.UpdateUVs();
        this.SetColor(Color.white);
    }

    public void SetSize(float width, float height, SpriteManager.SpritePlane spritePlane)
    {
		switch( spritePlane )
		{
		case SpriteManager.SpritePlane.XY:
			SetSizeXY( width, height );
			break;
		case SpriteManager.SpritePlane.XZ:
			SetSizeXZ( width, height );
			break;
		case SpriteManager.SpritePlane.YZ:
			SetSizeYZ( width, height );
			break;
		default:
			throw new System.ArgumentException( "Unhandled sprite plane enum " + spritePlane );
		}
		// Recomputes world positions at once, so a size change shows without waiting for the
		// client to move.
		this.Transform();
    }

	private void SetSizeXY( float width, float height )
	{
		// Corners run top-left, bottom-left, bottom-right, top-right, matching the UV order in
		// UpdateUVs; width 2, height 1 and zero offset give v1 = (-1, 0.5, 0) and v3 = (1, -0.5,
		// 0).
		this.v1 = this.offset + new Vector3(-width / 2, height / 2, 0);
		this.v2 = this.offset + new Vector3(-width / 2, -height / 2, 0);
		this.v3 = this.offset + new Vector3(width / 2, -height / 2, 0);
		this.v4 = this.offset + new Vector3(width / 2, height / 2, 0);
	}

	private void SetSizeXZ( float width, float height )
	{
		this.v1 = this.offset + new Vector3(-width / 2, 0, height / 2);
		this.v2 = this.offset + new Vector3(-width / 2, 0, -height / 2);
		this.v3 = this.offset + new Vector3(width / 2, 0, -height / 2);
		this.v4 = this.offset + new Vector3(width / 2, 0, height / 2);
	}

	private void SetSizeYZ( float width, float height )
	{
		this.v1 = this.offset + new Vector3(0, height / 2, -width / 2);
		this.v2 = this.offset + new Vector3(0, -height / 2, -width / 2);
		this.v3 = this.offset + new Vector3(0, -height / 2, width / 2);
		this.v4 = this.offset + new Vector3(0, height / 2, width / 2);
	}

    /**
     * @brief  Compares to sprites based on their draw layer
     * A larger draw layer means the sprite will be in front of sprites with a lower draw layer number
     * @return an int indicating which sprite is in front.  
     * 1 = this sprite
     * -1 = the other sprite
     * 0 = neither, same sprite
     */
    public int DrawOrderCompare(Sprite other)
    {
        if (this.DrawLayer > other.DrawLayer)
            return 1;
        if (this.DrawLayer < other.DrawLayer)
            return -1;
        
        // Same draw layer

        float z = this.clientTransform.position.z;
        // Within one layer the smaller world z counts as in front, so z 2 against z 5 returns 1;
        // both sprites need a live client transform here.
        float otherZ = other.clientTransform.position.z;

        // For equal z values, they'll both get drawn about the same,
        // and there'll be random flickering
        if (z < otherZ)
            return 1;
        if (z > otherZ)
            return -1;
        return 0;
    }

    public void SetBuffers(int index, Vector3[] vertices, Vector2[] uvs, Color[] colors)
    {
        this.meshVerts = vertices;
        this.meshUVs = uvs;
        this.meshColors = colors;

        // Sprite k owns entries 4k to 4k+3 of all three arrays, so index 3 uses 12, 13, 14 and 15.
        this.mv1 = index * 4;
        this.mv2 = index * 4 + 1;
        this.mv3 = index * 4 + 2;
        this.mv4 = index * 4 + 3;

        this.uv1 = index * 4;
        this.uv2 = index * 4 + 1;
        this.uv3 = index * 4 + 2;
        this.uv4 = index * 4 + 3;

        this.cv1 = index * 4;
        this.cv2 = index * 4 + 1;
        this.cv3 = index * 4 + 2;
        this.cv4 = index * 4 + 3;
    }

    public void RemoveSelf()
    {
        manager.RemoveSprite(this);
    }

    public void Transform()
    {
        // Unity's overloaded null check also matches a destroyed object, so this catches a deleted
        // client as well as one that was never set.
        if (clientTransform == null)
        {
            Debug.LogWarning("Client transform is null. Did the parent game object get deleted?  Removing this sprite.");
            RemoveSelf();
            return;
        }
        this.meshVerts[this.mv1] = this.clientTransform.TransformPoint(this.v1);
        this.meshVerts[this.mv2] = this.clientTransform.TransformPoint(this.v2);
        this.meshVerts[this.mv3] = this.clientTransform.TransformPoint(this.v3);
        this.meshVerts[this.mv4] = this.clientTransform.TransformPoint(this.v4);
        this.manager.UpdatePositions();
    }

    public void UpdateUVs()
    {
        // A lowerLeftUV of (0.25, 0.5) with dimensions (0.125, 0.125) gives (0.25, 0.625), (0.25,
        // 0.5), (0.375, 0.5) and (0.375, 0.625).
        this.meshUVs[this.uv1] = this.lowerLeftUV + Vector2.up * this.uvDimensions.y;
        this.meshUVs[this.uv2] = this.lowerLeftUV;
        this.meshUVs[this.uv3] = this.lowerLeftUV + Vector2.right * this.uvDimensions.x;
        this.meshUVs[this.uv4] = this.lowerLeftUV + this.uvDimensions;
        manager.UpdateUVs();
    }

    public void SetColor(Color color)
    {
        this.meshColors[this.cv1] = color;
        this.meshColors[this.cv2] = color;
        this.meshColors[this.cv3] = color;
        this.meshColors[this.cv4] = color;
        this.manager.UpdateColors();
    }

    public void SetAnimCompleteDelegate(AnimCompleteDelegate del)
    {
        this.animCompleteDelegate = del;
    }

    public void StepAnim(float time)
    {
        if (currentAnimation == null || !isAnimating)
            return;

        timeSinceLastFrame += time;
        
        // Sometimes the game hickups and there's like 6 frames or more between updates,
        // This stops us from skipping frames in this case.
        framesToAdvance = (int)(timeSinceLastFrame / timeBetweenAnimFrames);
        // At 30 fps the interval is about 0.033 s, so 0.1 s of gathered time gives three frames;
        // less than one whole interval leaves the UVs untouched.
        if (framesToAdvance < 1) return;
        // Only whole intervals are removed, so the fraction left over counts toward the next call.
        timeSinceLastFrame -= framesToAdvance * timeBetweenAnimFrames;
        while (framesToAdvance > 0)
        {
            // Each successful call moves lowerLeftUV one frame; a false result means the animation
            // has used up its loops.
            if (currentAnimation.GetNextFrame(ref lowerLeftUV))
            {
                framesToAdvance--;
            }
            else
            {
                // Anim no longer active
                if (this.animCompleteDelegate != null)
                    this.animCompleteDelegate();
                isAnimating = false;
                break;
            }
        }
        // UVs are written once per call, after the last advance, including the call in which the
        // animation ended.
        UpdateUVs();
    }

    public void PlayAnim(UVAnimation anim)
    {
        this.currentAnimation = anim;
        // Reset rewinds the passed animation object itself, so every sprite holding the same
        // UVAnimation sees it restart.
        this.currentAnimation.Reset();
        StartAnimating();
    }

    public void PlayAnimInReverse(UVAnimation anim)
    {
        this.currentAnimation = anim;
        currentAnimation.Reset();
        currentAnimation.PlayInReverse();
        StartAnimating();
    }

    private void StartAnimating()
    {
        timeBetweenAnimFrames = 1 / currentAnimation.framerate;
        // Presetting one full interval makes the StepAnim(0) below apply a frame at once instead
        // of waiting an interval.
        timeSinceLastFrame = timeBetweenAnimFrames;
        isAnimating = true;
        StepAnim(0);
    }

    public void PauseAnim()
    {
        isAnimating = false;
    }

    public void UnpauseAnim()
    {
        if (currentAnimation == null)
            return;
        // Gathered time is kept, so play resumes from where the pause left it.
        isAnimating = true;
    }
}

/// <summary>
/// Compare returns 1 when a is in front, so an ascending sort lists sprites from back to front.
/// </summary>
public class SpriteDrawLayerComparer : IComparer<Sprite>
{
    int IComparer<Sprite>.Compare(Sprite a, Sprite b)
    {
        return a.DrawOrderCompare(b);
    }
}
