/*
 * Renders a string into a texture through a Java plugin reached over JNI, then shows that texture
 * on a single quad built into this object's mesh. UpdateSpriteText drives the work: it releases
 * the previous texture and fills in font defaults from EscSpriteTextManager. It then has the
 * plugin measure the string into spriteBounds, allocates a power-of-two texture sized from
 * textureBounds, has the plugin draw into it by native texture id, and rebuilds the quad. When the
 * measured text is wider than displayRect, the quad shows only a display-wide window, and Update
 * pans the texture offset back and forth across the rest.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// RebuildMesh writes the quad into the MeshFilter's mesh, and RenderStringToTexture puts the
/// rendered texture on the renderer's material.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class EscSpriteText : MonoBehaviour {
    /// <summary>
    /// CreateEscSpriteTextInfo casts these values to int for the plugin, so their declared order
    /// fixes the numbers it receives.
    /// </summary>
    public enum LineBreakMode {
        WordWrap,
        CharacterWrap,
        Clip,
        HeadTruncation,
        TailTruncation,
        MiddleTruncation
    }

    // constants
    public enum Alignment {
        Left, // Aligns left sides of lines horizontally
        Center, // Centers lines horizontally
        Right // Aligns right sides of lines horizontally
    };

    // the font name to use for this sprite text instance (must have been added prior)
    public string fontName = string.Empty;
    // the size, in pixels, of the font named above
    public float fontSize = 0;
    /// <summary>
    /// When true, the plugin gets fontSize unchanged; otherwise it gets fontSize times the
    /// manager's DefaultFontSizeScale, e.g. 18 × 1.2 = 21.6.
    /// </summary>
    public bool ignoreFontSizeScale = false;
    // when this is true, we enable uv panning with a calculated offset
    public bool useDisplayRect = true;
    // the display rect (in pixels) this sprite text instance should use for display purposes (and also to handle Alignment.Center and Alignment.Right)
    public Rect displayRect = new Rect(0,0,0,0);
    // this is calculated in texture space based on the result of the call to the associated EscSpriteTextManager's CalculateStringRect method
    public Rect spriteBounds = new Rect(0,0,0,0);
    /// <summary>
    /// CalculateStringRect sets only the width and height, rounded up to powers of two, and
    /// AllocateTextureForString rounds them again through its ref parameter; x and y stay at 0.
    /// </summary>
    private Rect textureBounds = new Rect(0,0,0,0);

    // set to true and set the text-color and (optionally) shadow-color (below) prior to calling UpdateSpriteText() if you want shadows to be rendered
    public bool useShadows = true;
    // sets the text color, defaults to white, change this as you see fit prior to calling UpdateSpriteText()
    public Color textColor = Color.white;
    // sets the text shadow color, defaults to black, change this as you see fit prior to calling UpdateSpriteText()
    public Color shadowColor = Color.black;
    // the actual string to render
    public string localText = string.Empty;

    /// <summary>
    /// Cast to int and passed to the plugin along with alignment.
    /// </summary>
    public LineBreakMode lineBreakMode = LineBreakMode.Clip;
    public Alignment alignment = Alignment.Center;

    // TextAnchor defines 9 different pivot/anchor points for the sprite text
    public TextAnchor textAnchor = TextAnchor.UpperCenter;

    // the sprite texture that backs this instance of EscSpriteText
    private Texture2D spriteTexture;
    // used if you want to override the base EscSpriteText camera
    private Camera mCamera;
    // used internall to allocate or retrieve a spriteMaterial for the sprite texture above
    private Material spriteMaterial;
    // the value calculate that allows to pan the view
    private float displayDelta = 0;

    private static bool Native_CalculateStringRect(int info) {
        return false;
    }

    private static bool Native_RenderStringToTexture(int info, int texid) {
        return false;
    }

    void Start(){
        // Renders whatever localText already holds; empty or null text leaves the object without a
        // texture.
        UpdateSpriteText();
    }  

    void Update() {
        if(useDisplayRect) {
            // The angle grows by 40 degrees per second, so the absolute sine repeats every 4.5
            // seconds and the result swings between 0 and displayDelta.
            float absSin = Mathf.Abs(Mathf.Sin(Time.time*Mathf.PI/180*20*2)*displayDelta);

            // Shifting only U slides the display-wide window across the wider texture while the
            // quad itself stays still.
            GetComponent<Renderer>().material.mainTextureOffset = new Vector2(absSin,0);
        }
    }

    void OnApplicationPause(bool paused) {
        if(false == paused) {
            // Rebuilds the texture and mesh when the application resumes.
            UpdateSpriteText();
        }
    }

    /// <summary>
    /// Also called by SetSpriteText and UpdateSpriteText to drop the current texture before a new
    /// one is allocated, so RenderStringToTexture sees spriteTexture as null.
    /// </summary>
    void OnDestroy() {
        GetComponent<Renderer>().material.mainTexture = null;
        if(spriteTexture != null) {
            UnityEngine.Object.Destroy(spriteTexture);
        }

        spriteTexture = null;
    }

    // support for the Unity IDE.
    void OnDrawGizmos() {
        // Without a 2D camera setup the box is drawn in plain local units.
        Vector3 scale = Vector3.one;

        if(is2D == true) {
            // Derives a per-axis scale from where the camera sees the world point (1,1,1); the
            // result is then reduced to 1/z on x and y, with x negated.
            scale = TargetCamera.transform.InverseTransformPoint(Vector3.one);
            if(false == Application.isPlaying) {
                scale *= 4;
            }
            scale.x = -1 / scale.z;
            scale.y = 1 / scale.z;
            scale.z = 1;
        }

        Gizmos.matrix = transform.localToWorldMatrix*Matrix4x4.Scale(scale);
        Gizmos.color = Color.yellow;
        // Half the displayRect size goes in, so the box lands where the anchor puts the text quad;
        // left anchors then have their x offset negated.
        Vector3 offset = CalculateAnchorOffset(displayRect.width/2, displayRect.height/2);
        switch(textAnchor) {
        case TextAnchor.LowerLeft: 
        case TextAnchor.MiddleLeft: 
        case TextAnchor.UpperLeft: 
            offset.x = -offset.x;
            break;
        }
        Gizmos.DrawWireCube(offset,new Vector3(displayRect.width, displayRect.height, 0.001f));
    }

    /// <summary>
    /// Fades this object up from transparent over the full time, while each child is first set to
    /// zero alpha and fades in over the second half; with time 2, the children start at 1 second
    /// and finish at 2.
    /// </summary>
    public void FadeIn(float time) {
        iTween.fadeFrom(gameObject, time, null, 0.0f, null, null, null, null, false);

        foreach (Transform transformToModify in transform) {
            Color origColor = transformToModify.gameObject.GetComponent<Renderer>().material.color;
            origColor.a = 0f;
            transformToModify.gameObject.GetComponent<Renderer>().material.color = origColor;
            iTween.fadeTo(transformToModify.gameObject, time/2, time/2, 1);
        }
    }

    /// <summary>
    /// Children use the same delay but half the duration, so they are fully faded halfway through
    /// this object's fade.
    /// </summary>
    public void FadeOut(float time, float delay){
        iTween.fadeTo(gameObject, time, delay, 0.0f, null, null, null, null, iTween.LoopType.none, false);

        foreach (Transform transformToModify in transform) {
            iTween.fadeTo(transformToModify.gameObject, time/2, delay, 0);
        }
    }

    //------------------------------------------------ PRIVATE

    // will trigger on-screen refresh if given a new (and valid) string to display
    private void SetSpriteText(string desiredString){
        // Returns without re-rendering when the string is unchanged, which avoids a texture
        // reallocation and two JNI calls.
        if((localText == null) || (localText == desiredString)){
            return;
        }

        // Releases the old texture first, since UpdateSpriteText returns early for empty text and
        // would otherwise leave it on screen.
        this.OnDestroy();

        localText = desiredString;
        UpdateSpriteText();
    }

    private void UpdateSpriteText(){
        // Nothing is rendered or released for empty text.
        if(string.IsNullOrEmpty(localText)){
            return;
        }

        this.OnDestroy();
        // Empty font settings fall back to the manager's language-dependent defaults; the defaults
        // are written into the fields, so they stick for later updates.
        if(string.IsNullOrEmpty(fontName)){
            fontName = EscSpriteTextManager.Instance.DefaultFontName;
        }

        // Any size below 0.1, including the initial 0, counts as unset.
        if (fontSize < 0.1f)
        {
            fontSize = EscSpriteTextManager.Instance.DefaultFontSize;
        }

        // Measuring must come first, because the texture allocated in RenderStringToTexture is
        // sized from the textureBounds this call sets.
        CalculateStringRect();
        RenderStringToTexture();
    }

    // Note that this will fail to produce the desired results in an ortho perspective camera
    private Vector3 CalculateTextScaleForCamera2D(){
        // The text's pixel size, taken as a point, is converted into the camera's local space to
        // see how many world units map to it at depth z.
        Vector3 stageSize = new Vector3(spriteBounds.width, spriteBounds.height, 1);

        Transform camTransform = TargetCamera.transform;
        Vector3 camSize = camTransform.InverseTransformPoint(stageSize);

        Vector3 localScale = transform.localScale;
        // Dividing by the camera-space size, then by its depth, gives a scale that makes one mesh
        // unit cover one pixel; y is negated, which flips the quad vertically.
        localScale.x = ((stageSize.x / camSize.x) * (1 / camSize.z));
        localScale.y = -((stageSize.y / camSize.y) * (1 / camSize.z));

        return localScale;
    }

    private EscSpriteTextInfo CreateEscSpriteTextInfo(){
        EscSpriteTextInfo escStrInfo = new EscSpriteTextInfo();

        // The plugin receives enums as plain ints.
        escStrInfo.lineBreakMode = (int)lineBreakMode;
        escStrInfo.alignment = (int)alignment;

        escStrInfo.fontName = fontName;
        escStrInfo.fontNameLen = fontName.Length;
        // Example: fontSize 16 with a scale of 0.8 sends 12.8 unless scaling is ignored.
        if( ignoreFontSizeScale ){
            escStrInfo.fontSize = fontSize;
        } else {
            escStrInfo.fontSize = fontSize * EscSpriteTextManager.Instance.DefaultFontSizeScale;
        }

        escStrInfo.spriteText = localText;
        escStrInfo.spriteTextLen = localText.Length;

        // Bounds are truncated to whole pixels, so 12.9 becomes 12.
        escStrInfo.spriteBounds.x = (int)spriteBounds.x;
        escStrInfo.spriteBounds.y = (int)spriteBounds.y;
        escStrInfo.spriteBounds.width = (int)spriteBounds.width;
        escStrInfo.spriteBounds.height = (int)spriteBounds.height;
        escStrInfo.textureBounds.x = (int)textureBounds.x;
        escStrInfo.textureBounds.y = (int)textureBounds.y;
        escStrInfo.textureBounds.width = (int)textureBounds.width;
        escStrInfo.textureBounds.height = (int)textureBounds.height;

        escStrInfo.useShadows = useShadows;
        // The shadow offset always comes from the manager, not from this component.
        escStrInfo.shadowOffset = EscSpriteTextManager.Instance.DefaultShadowOffset;
        escStrInfo.textColor.r = textColor.r;
        escStrInfo.textColor.g = textColor.g;
        escStrInfo.textColor.b = textColor.b;
        escStrInfo.textColor.a = textColor.a;
        escStrInfo.shadowColor.r = shadowColor.r;
        escStrInfo.shadowColor.g = shadowColor.g;
        escStrInfo.shadowColor.b = shadowColor.b;
        escStrInfo.shadowColor.a = shadowColor.a;
        
        return escStrInfo;
    }

    private AndroidJavaObject CreateJavaEscSpriteTextInfo(EscSpriteTextInfo source) {
		// The arguments must match, in order and type, a constructor of the Java class named by
		// javaClassSpriteTextInfoStr.
		return new AndroidJavaObject(EscSpriteTextManager.javaClassSpriteTextInfoStr,
				    							source.lineBreakMode,
												source.alignment,	    											    											
				    							source.spriteBounds.x,  
												source.spriteBounds.y,
												source.spriteBounds.width,
												source.spriteBounds.height,
                                                source.textureBounds.x,
                                                source.textureBounds.y,
                                                source.textureBounds.width,
                                                source.textureBounds.height,
                                                source.fontSize,
                                                source.fontName,
                                                source.fontNameLen,
                                                source.spriteText,
                                                source.spriteTextLen,                                                
                                                source.useShadows,
                                                source.shadowOffset,
												source.textColor.r,
												source.textColor.g, 
												source.textColor.b, 
												source.textColor.a,                                                
												source.shadowColor.r,
                                                source.shadowColor.g, 
                                                source.shadowColor.b, 
                                                source.shadowColor.a
                                            );
	}

    private EscSpriteTextInfo CopyJavaInfoToInfo(AndroidJavaObject source){
        EscSpriteTextInfo shared = default(EscSpriteTextInfo);
        
        // Each string must match a field name on the Java object; the plugin writes its results
        // into these fields.
        shared.lineBreakMode = source.Get<int>("lineBreakMode");
        shared.alignment = source.Get<int>("alignment");

        shared.spriteBounds.x = source.Get<int>("spriteBounds_x");
        shared.spriteBounds.y = source.Get<int>("spriteBounds_y");
        shared.spriteBounds.width = source.Get<int>("spriteBounds_width");
        shared.spriteBounds.height = source.Get<int>("spriteBounds_height");

        shared.textureBounds.x = source.Get<int>("textureBounds_x");
        shared.textureBounds.y = source.Get<int>("textureBounds_y");
        shared.textureBounds.width = source.Get<int>("textureBounds_width");
        shared.textureBounds.height = source.Get<int>("textureBounds_height");

        shared.fontSize = source.Get<float>("fontSize");

        shared.fontName = source.Get<string>("fontName");
        shared.fontNameLen = source.Get<int>("fontNameLen");

        shared.spriteText = source.Get<string>("spriteText");
        shared.spriteTextLen = source.Get<int>("spriteTextLen");

        shared.useShadows = source.Get<bool>("useShadows");
        shared.shadowOffset = source.Get<float>("shadowOffset");

        shared.textColor.r = source.Get<float>("textColor_r");
        shared.textColor.g = source.Get<float>("textColor_g");
        shared.textColor.b = source.Get<float>("textColor_b");
        shared.textColor.a = source.Get<float>("textColor_a");

        shared.shadowColor.r = source.Get<float>("shadowColor_r");
        shared.shadowColor.g = source.Get<float>("shadowColor_g");
        shared.shadowColor.b = source.Get<float>("shadowColor_b");
        shared.shadowColor.a = source.Get<float>("shadowColor_a");

        return shared;
    }

    private void CalculateStringRect() {
		EscSpriteTextInfo escTextInfoTag = CreateEscSpriteTextInfo();
		
		// Opens a JNI local reference frame so the Java object and references created below are
		// released together by PopLocalFrame.
		AndroidJNI.PushLocalFrame(0);

        AndroidJavaObject jEscTextInfo = CreateJavaEscSpriteTextInfo(escTextInfoTag);
		jvalue[] jargs = new jvalue[1];		
		jargs[0].l = jEscTextInfo.GetRawObject();
        // A failed call is only logged; the bounds are still read back from the Java object below.
        if (false == AndroidJNI.CallStaticBooleanMethod(EscSpriteTextManager.java_SpriteTextPlugin.GetRawClass(), EscSpriteTextManager.java_SpriteTextPlugin_CalculateStringRect, jargs)) {
			Debug.LogError("java_SpriteTextPlugin_CalculateStringRect Failed");
		}

        // The measured spriteBounds come back in the Java object's fields, so they are copied out
        // before the frame is popped.
        escTextInfoTag = CopyJavaInfoToInfo(jEscTextInfo);

		// when rendering all we need is the bounds, so copy that into the local members
		{
            spriteBounds.x = escTextInfoTag.spriteBounds.x;
            spriteBounds.y = escTextInfoTag.spriteBounds.y;
            spriteBounds.width = escTextInfoTag.spriteBounds.width;
            spriteBounds.height = escTextInfoTag.spriteBounds.height;
			// Rounds each side up to a power of two, e.g. a measured width of 300 becomes 512,
			// while 256 stays 256.
			textureBounds.width = Mathf.IsPowerOfTwo(escTextInfoTag.spriteBounds.width) ? escTextInfoTag.spriteBounds.width : Mathf.NextPowerOfTwo(escTextInfoTag.spriteBounds.width);
            textureBounds.height = Mathf.IsPowerOfTwo(escTextInfoTag.spriteBounds.height) ? escTextInfoTag.spriteBounds.height : Mathf.NextPowerOfTwo(escTextInfoTag.spriteBounds.height);
		}

		// cleanup after ourselves!
		jargs = null;
		jEscTextInfo = null;

		// Releases the local references created since PushLocalFrame.
		AndroidJNI.PopLocalFrame(IntPtr.Zero);
    }
    
    private bool RenderStringToTexture() {        
        IntPtr nativeStrBuff = IntPtr.Zero;

        try{                       

            // create the texture here based on nativeInfo->textureBounds
            if(null == spriteTexture) {
                // An empty name makes AllocateTextureForString create a new clamped texture each
                // time instead of reusing a cached one.
                string nameMe = string.Empty;
                spriteTexture = EscSpriteTextManager.Instance.AllocateTextureForString(nameMe, ref textureBounds);
                // The offset is reset so a previous pan does not carry over to the new text.
                GetComponent<Renderer>().material.mainTexture = spriteTexture;
                GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0,0);
            }
            // Unity's bool conversion is also false for a destroyed texture.
            if(spriteTexture){  
				EscSpriteTextInfo escTextInfoTag = CreateEscSpriteTextInfo();
                
                // The texture bounds sent to the plugin are kept at least 1 × 1.
                if(escTextInfoTag.textureBounds.width < 1){
                    escTextInfoTag.textureBounds.width = 1;
                }
                
                if(escTextInfoTag.textureBounds.height < 1){
                    escTextInfoTag.textureBounds.height = 1;
                }

				AndroidJNI.PushLocalFrame(0);
				
				AndroidJavaObject jEscTextInfo = CreateJavaEscSpriteTextInfo(escTextInfoTag);				
				// The plugin draws straight into this texture's native handle, passed as the int
				// argument.
				int texId = spriteTexture.GetNativeTextureID();
				jvalue[] jargs = new jvalue[2];		
				jargs[0].l = jEscTextInfo.GetRawObject();
				jargs[1].i = texId;
				AndroidJNI.CallStaticBooleanMethod(EscSpriteTextManager.java_SpriteTextPlugin.GetRawClass(), EscSpriteTextManager.java_SpriteTextPlugin_RenderStringToTexture, jargs);

				// cleanup after ourselves!
				jargs = null;
				jEscTextInfo = null;
				
				AndroidJNI.PopLocalFrame(IntPtr.Zero);

				// The quad is rebuilt only after a texture exists, because RebuildMesh divides by
				// the texture size.
				RebuildMesh();
            }
        } finally {
            if(IntPtr.Zero != nativeStrBuff) {
                Marshal.FreeHGlobal(nativeStrBuff);
            }
        }
        
        return null != spriteMaterial;
    }

    // simple utility function to calculate a proper offset for a rect based on the desired anchor value
    private Vector3 CalculateAnchorOffset(float halfW, float halfH) {
        // Moves the quad's centre by half its size toward the anchor side; with halfW 100 and
        // halfH 20, UpperCenter gives (0, 20, 0) and LowerLeft gives (-100, -20, 0).
        Vector3 offset = new Vector3(0,0,0);
        switch(textAnchor) {
        case TextAnchor.LowerLeft:
        case TextAnchor.LowerCenter:
        case TextAnchor.LowerRight:
            offset.y -= halfH;
            break;

        case TextAnchor.MiddleRight:
        case TextAnchor.MiddleLeft:
        case TextAnchor.MiddleCenter:
            break;

        case TextAnchor.UpperLeft:
        case TextAnchor.UpperCenter:
        case TextAnchor.UpperRight:
            offset.y += halfH;
            break;
        }

        switch(textAnchor) {
        case TextAnchor.LowerLeft:
        case TextAnchor.MiddleLeft:
        case TextAnchor.UpperLeft:
            offset.x -= halfW;
            break;

        case TextAnchor.LowerCenter:
        case TextAnchor.MiddleCenter:
        case TextAnchor.UpperCenter:
            break;

        case TextAnchor.LowerRight:
        case TextAnchor.MiddleRight:
        case TextAnchor.UpperRight:
            offset.x += halfW;
            break;
        }

        return offset;
    }

    // builds the quad that displays the sprite texture
    private void RebuildMesh() {
        Vector3 scale = Vector3.one;
        
        // In 2D mode the pixel-to-screen scale is baked into the vertices, so the transform's own
        // scale stays untouched.
        if(is2D == true) {
            scale = CalculateTextScaleForCamera2D();
        }

        Mesh mesh = GetComponent<MeshFilter>().mesh;
        // Clearing first lets the vertex array be replaced without the old triangle indices
        // referring to missing vertices.
        mesh.Clear();

        float spriteWidth = 0;
        float spriteHeight = 0;

        if(displayRect.width != 0){
            // Example: text 300 wide, display 200 wide and texture 512 wide give 100/512 ≈ 0.195
            // of texture width to pan. If displayRect.width is 0, the previous value is kept,
            // initially 0.
            displayDelta = (spriteBounds.width - displayRect.width) / spriteTexture.width;
        }

        // Overwrites the public flag, so panning is on only when the text is wider than the
        // display rect.
        useDisplayRect = displayDelta > 0;
        float xMinUV,xMaxUV,yMinUV,yMaxUV;
        if(useDisplayRect) {           
            spriteWidth = displayRect.width;
            spriteHeight = spriteBounds.height;

            // The window starts at the text's left edge and spans displayRect.width pixels;
            // Update's offset then slides it up to displayDelta to reach the text's right end.
            xMinUV = spriteBounds.xMin / (float)spriteTexture.width;
            xMaxUV = (spriteBounds.xMin + spriteWidth) / (float)spriteTexture.width;
        } else {           
            spriteWidth = spriteBounds.width;
            spriteHeight = spriteBounds.height;

            xMinUV = spriteBounds.xMin / (float)spriteTexture.width;
            xMaxUV = spriteBounds.xMax / (float)spriteTexture.width;
        }

        yMinUV = spriteBounds.yMin / (float)spriteTexture.height;
        yMaxUV = spriteBounds.yMax / (float)spriteTexture.height;


        float halfWidth = spriteWidth/2;
        float halfHeight = spriteHeight/2;
        // With an anchor offset of (0, 20) and halfHeight 20, the quad spans y 0 to 40.
        Vector3 offset = CalculateAnchorOffset(halfWidth,halfHeight);

        float minX = -halfWidth + offset.x;
        float maxX = halfWidth + offset.x;
        float minY = -halfHeight + offset.y;
        float maxY = halfHeight + offset.y;

        Vector3[] vertices = new Vector3[] {
            Vector3.Scale(new Vector3(maxX, maxY, -0.5f), scale), // top right
            Vector3.Scale(new Vector3(maxX, minY, -0.5f), scale), // bottom right
            Vector3.Scale(new Vector3(minX, maxY, -0.5f), scale), // top left
            Vector3.Scale(new Vector3(minX, minY, -0.5f), scale)  // bottom left
        };

        // These match the vertices in order, so the right-hand vertices take xMinUV and the
        // left-hand ones take xMaxUV.
        Vector2[] uvs = new Vector2[] {
            new Vector2(xMinUV, yMaxUV),
            new Vector2(xMinUV, yMinUV),
            new Vector2(xMaxUV, yMaxUV),
            new Vector2(xMaxUV, yMinUV)
        };

        // Two triangles over the four corners, sharing vertices 1 and 2.
        int[] triangles = new int[] {
            0, 1, 2,
            2, 1, 3 
        };

        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
    }

    public int Width {
        // Width and Height read spriteTexture, so they need a texture, which exists only after a
        // non-empty string has been rendered.
        get { return spriteTexture.width; }
    }

    public int Height {
        get { return spriteTexture.height; }
    }

    public string Text {
        get { return localText; }
        set { SetSpriteText(value);}
    }

    public bool is2D = true;
    public Camera TargetCamera {
        // With no override set, Camera.main is used; OnDrawGizmos and the 2D scale depend on it.
        get { return mCamera == null ?  Camera.main  : mCamera;}
        set { mCamera = value; }
    }
}
