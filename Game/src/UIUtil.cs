/*
 * Holds a scene-wide instance that supplies the GUI skin, UI sounds and menu prefabs, plus static
 * helpers for immediate-mode GUI on a fixed 1024x768 virtual screen. Awake and OnEnable register
 * the live component as Instance and OnDisable clears it, so SetSkin and the Create methods need
 * an enabled instance. Menus spawn at menuTransform's position and rotation, except the in-game
 * menu, which keeps its prefab's placement. SetScale and the Centered helpers work in
 * virtual-screen units, so a layout written for 1024x768 stretches to the real screen.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class UIUtil : MonoBehaviour 
{
    static UIUtil instance;

    //Make our menus fit on a 1024x768 virtual screen
    public static int VirtualScreenWidth = 1024;
    public static int VirtualScreenHeight = 768;

    public GUISkin skin;

    public AudioClip[] buttonPressClips;
    public AudioClip entryClip;
    public AudioClip exitClip;

    public Transform menuTransform;

    public GameObject twoButtonMenuPrefab;
    public GameObject threeButtonMenuPrefab;
    public GameObject fourButtonMenuPrefab;
    public GameObject inGameMenuPrefab;
    public GameObject volumeControlMenuPrefab;
    public static UIUtil Instance { get { return instance; } }

    void Awake() {
        instance = this;
    }

    void OnEnable() {
        instance = this;
    }

    /// <summary>
    /// While this component is disabled, Instance is null, and SetSkin dereferences it, so SetSkin
    /// requires an enabled instance.
    /// </summary>
    void OnDisable() {
        instance = null;
    }

    public void PlayEntryClip() {
        GetComponent<AudioSource>().PlayOneShot(entryClip);
    }

    public void PlayExitClip() {
        GetComponent<AudioSource>().PlayOneShot(exitClip);
    }

    public void PlayButtonPressClip() {
        // buttonPressClips must hold at least one clip, because an empty array has no index to
        // pick.
        AudioClip clip = Util.RandomArrayElement(buttonPressClips);

        // Each press gets its own temporary object and AudioSource, so overlapping presses do not
        // cut each other off.
        GameObject go = new GameObject("One Shot Audio (" + clip.name + ")");
        go.transform.position = Vector3.zero;
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = false;
        // Very large min and max distances keep the clip at full volume wherever the listener
        // stands.
        source.minDistance = 9999.9f;
        source.maxDistance = 999999.9f;
        source.Play();
        // The object is removed a quarter second after the clip's length, so playback finishes
        // before it goes.
        Destroy(go, clip.length + 0.25F);
    }

    public VolumeControlMenu CreateVolumeControlMenu()
    {
        GameObject volumeControlMenu = InstantiateMenu(volumeControlMenuPrefab);
        return volumeControlMenu.GetComponent(typeof(VolumeControlMenu)) as VolumeControlMenu;
    }

	public InGameMenuManager CreateInGameMenuManager()
	{
		// Unlike the other Create methods, this does not use menuTransform, so the prefab's own
		// transform is kept.
		GameObject inGameMenu = (GameObject)Instantiate(inGameMenuPrefab);
		return inGameMenu.GetComponent<InGameMenuManager>();
	}

    public TwoButtonMenuScreen CreateTwoButtonMenuScreen()
    {
        GameObject twoButtonMenu = InstantiateMenu(twoButtonMenuPrefab);
        return twoButtonMenu.GetComponent(typeof(TwoButtonMenuScreen)) as TwoButtonMenuScreen;
    }

    public ThreeButtonMenuScreen CreateThreeButtonMenuScreen()
    {
        GameObject threeButtonMenu = InstantiateMenu(threeButtonMenuPrefab);
        return threeButtonMenu.GetComponent(typeof(ThreeButtonMenuScreen)) as ThreeButtonMenuScreen;
    }

    public FourButtonMenuScreen CreateFourButtonMenuScreen()
    {
        GameObject fourButtonMenu = InstantiateMenu(fourButtonMenuPrefab);
        return fourButtonMenu.GetComponent<FourButtonMenuScreen>();
    }

    public GameObject InstantiateMenu(GameObject menuPrefab)
    {
        // menuTransform must be assigned, because its position and rotation place every menu
        // created here.
        return Object.Instantiate(menuPrefab, menuTransform.position, menuTransform.rotation) as GameObject;
    }

    public static void SetSkin() {
        GUI.skin = instance.skin;
    }

    public static void SetScale() {
        // Example: on a 2048x1536 screen the factor is (2, 2), so a 1024x768 layout fills the
        // screen. Pivoting at the origin keeps the top-left corner fixed, and the scale affects
        // the GUI calls that follow.
        Vector2 scalingFactor = new Vector2(Screen.width / (float) VirtualScreenWidth, Screen.height / (float) VirtualScreenHeight);
        GUIUtility.ScaleAroundPivot(scalingFactor, Vector2.zero);
    }

    public static Rect CenteredRectFromSize(float width, float height) {
        // Example: width 200 and height 100 give Rect(412, 334, 200, 100) in virtual units.
        return new Rect(VirtualScreenWidth / 2.0F - width / 2.0F, VirtualScreenHeight / 2.0F - height / 2.0F, width, height);
    }
	
	public static Rect CenteredRectFromPadding(float horizontalPadding, float verticalPadding) {
		// Example: padding 100 and 50 give Rect(100, 50, 824, 668).
		return new Rect(horizontalPadding, verticalPadding, VirtualScreenWidth - (horizontalPadding * 2.0F), VirtualScreenHeight - (verticalPadding * 2.0F));
	}

	//return value
	public static float CenteredLayoutSliderWithTitleAndPrefs(string title, string prefTitle, float min, float max, float defaultValue, int width) {
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label(title, "UpperRightAligned");
		// The stored pref, or defaultValue when it is unset, feeds the slider on every GUI pass,
		// so the pref is the only state the slider keeps.
		float oldValue = PlayerPrefs.GetFloat(prefTitle, defaultValue);
		float val = GUILayout.HorizontalSlider(oldValue, min, max, GUILayout.Width(width));
		// The pref is written and saved only when Mathfx.Approx reports that the value moved,
		// which avoids a save on every pass.
		if (!Mathfx.Approx(val, oldValue, 0.0001f)) {
			PlayerPrefs.SetFloat(prefTitle, val);
			PlayerPrefs.Save();
		}
        // The value is shown as a truncated percentage, so 0.756 displays as 75.
        GUILayout.Label(string.Format("{0}", (int) (val * 100.0F)));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
		
		return val;
	}
}
