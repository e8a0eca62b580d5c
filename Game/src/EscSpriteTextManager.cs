using UnityEngine;
using System;
using System.Collections.Generic;

// EscSpriteTextManager is a singleton class, instance is accessible from anywhere via its static Instance method
// EscSpriteTextManager can be modified to fit your platform. Currently only Android is supported.
public class EscSpriteTextManager {
    //----------------------------------------------------------- shared config
    public const string javaClassSpriteTextInfoStr                  = "com.prirelio.EscSpriteText.EscSpriteTextInfo";
    private const string javaClassSpriteTextPluginStr               = "com.prirelio.EscSpriteText.EscSpriteTextPlugin";
    private const string javaMethodCalculateStringRectStr           = "Native_CalculateStringRect";
    private const string javaMethodSigCalculateStringRectStr        = "(Lcom/prirelio/EscSpriteText/EscSpriteTextInfo;)Z";
    private const string javaMethodRenderStringToTextureStr         = "Native_RenderStringToTexture";
    private const string javaMethodSigRenderStringToTextureStr      = "(Lcom/prirelio/EscSpriteText/EscSpriteTextInfo;I)Z";

    public static AndroidJavaClass java_SpriteTextPlugin            = null;
    public static IntPtr    java_SpriteTextPlugin_CalculateStringRect;
    public static IntPtr    java_SpriteTextPlugin_RenderStringToTexture;

    /// <summary>
    /// captures the global settings for EscSpriteText
    /// </summary>
    public float DefaultShadowOffset {get;set;}
    public Shader DefaultShader {get;set;}
    public string DefaultFontName {get;set;}
    public float DefaultFontSize {get;set;}
    public float DefaultFontSizeScale {get;set;}
    public static EscSpriteTextManager Instance {
        get {
            if(null == instance){
                // Lazily created on first use. The constructor runs JNI setup, so first access
                // must be from a thread that may attach to the VM.
                instance = new EscSpriteTextManager();
            }
            return instance;
        }
    }

    private EscSpriteTextManager() {
        DefaultShader = Shader.Find ("Unlit/Transparent");

        // Picks the font, size scale and shadow offset by system language. Any language not listed
        // gets the default branch.
        switch (Localization.Instance.GetCurrentSystemLanguage()) {
			case "ja":
		        DefaultShadowOffset = 2;
		        DefaultFontName = "Verdana-Bold";
		        DefaultFontSize = 16;
                DefaultFontSizeScale = 0.8f;
		        break;
			case "zh_tw":
			case "zh_cn":
                DefaultShadowOffset = 2;
                DefaultFontName = "Verdana-Bold";
                DefaultFontSize = 16;
                DefaultFontSizeScale = 1.2f;
                break;
			default:
                DefaultShadowOffset = 3;
                DefaultFontName = "Marker Felt";
                DefaultFontSize = 18;
                DefaultFontSizeScale = 1f;
                break;
        }

        // setup the plugin object and jump start a caching of its contents
		if(0 != AndroidJNI.AttachCurrentThread()) {
			Debug.LogError("Failed to attach to the current VM thread");
			return;
		}

		java_SpriteTextPlugin = new AndroidJavaClass(javaClassSpriteTextPluginStr);
		// Method IDs are looked up once and cached. The signatures must match the Java static
		// methods: one taking the info object, and one taking it with an int texture ID, both
		// returning a boolean.
		java_SpriteTextPlugin_CalculateStringRect = AndroidJNI.GetStaticMethodID(java_SpriteTextPlugin.GetRawClass(), javaMethodCalculateStringRectStr, javaMethodSigCalculateStringRectStr);
		java_SpriteTextPlugin_RenderStringToTexture = AndroidJNI.GetStaticMethodID(java_SpriteTextPlugin.GetRawClass(), javaMethodRenderStringToTextureStr, javaMethodSigRenderStringToTextureStr);
	}

    // Careful ~ make sure you have called AttachCurrentThread correctly prior to destruction of this singleton
    ~EscSpriteTextManager() {
		// Runs on the finalizer thread, not necessarily the thread that attached.
		AndroidJNI.DetachCurrentThread();
    }

    // this method will take a rect in "texture space" as an input and will return a rect whose size has been rounded to its power-of-two equivalent.
    private Texture2D CreatePowerOfTwoTexture(ref Rect rect) {
        int width = 1;
        int height = 1;		
		// Doubles from 1 until the size is reached. For example, a width of 100 gives 128, and 0
		// or 1 gives 1. The rect is updated to the rounded size.
		for(; rect.width > width; width <<= 1){}	// bit shade up before getting better
		for(; rect.height > height; height <<= 1){} // bit shade up before getting better
        rect.width = width;
        rect.height = height;

        // 16-bit ARGB4444 without mipmaps, which keeps memory small at the cost of color
        // precision.
        return new Texture2D(width,height, TextureFormat.ARGB4444, false);
    }    

    // used by EscSpriteText
    private static Dictionary<string, Texture2D> namedTextures = new Dictionary<string, Texture2D>();
    public Texture2D AllocateTextureForString(string name, ref Rect rect){
        Texture2D texture = null;
        // Named textures are cached and shared for the life of the app. The rect is rounded only
        // on the first allocation for a name.
        if( (null != name) && (string.Empty != name) ) {
            
            if(!namedTextures.TryGetValue(name, out texture)){
                texture = CreatePowerOfTwoTexture(ref rect);
                if(null != texture) {
                    namedTextures.Add(name, texture);
                }
            }
            
            return texture;
        }

        texture = CreatePowerOfTwoTexture(ref rect);
        if(null != texture){
            // Only unnamed textures get clamp wrapping. This keeps the panned UV window from
            // repeating past the edge.
            texture.wrapMode = TextureWrapMode.Clamp;
        }
        return texture;
    }

    // singleton stuff
    private static EscSpriteTextManager instance = null;
    private static Dictionary<string, int> ct;
}
