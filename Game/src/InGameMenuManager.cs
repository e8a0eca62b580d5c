/*
 * Corner pause button that slides into view: Awake fixes an on-screen and an off-screen position,
 * and Start spawns the button. Pressing it, or Escape/Menu while it is in, slides it away and
 * builds the FourButtonMenuScreen pause menu.
 */
using UnityEngine;

[AddComponentMenu("UI/In-Game Menu Screen Manager")]
public class InGameMenuManager : MonoBehaviour {
	private const int foregroundLayer = 9;
	
	public VoidFunc fullMenuKeyCodeCallback;
	public string   fullMenuHeaderText;
	
	Button          cornerButton;
	
	public GameObject buttonPrefab;
	
	Vector3 outPos;
	Vector3 inPos;

	private bool  isFullMenuOut = false;
	public bool  IsFullMenuOut
	{
		get { return isFullMenuOut; }
	}
	
	public ButtonData leftButtonData;
    public ButtonData rightButtonData;
	
	private float offsetY = 2;
    private float offsetX = -4.7f;

	private bool isPoppedOut = true;

	void Awake()
	{
		// Aspect ratio is made at least 1 for either orientation and compared with 4:3: at
		// 1920x1080 ar ≈ 1.778 and scaleCorrectX ≈ 1.333, so with localScale.x 1, inPos.x moves by
		// about -6.27; outPos sits 2 units higher.
		float ar = (float)Screen.width / (float)Screen.height;
		
		if(ar < 1)
		{
			ar = 1/ar;
		}
		
		float scaleCorrectX = ar / 1.33333f;
		
		Vector3 ls = transform.localScale;
		ls.x *= scaleCorrectX;
		
		inPos = transform.localPosition;
        inPos.x += ls.x * offsetX;

		outPos = inPos + (Vector3.up * offsetY);
		
		// Starts out of view with isPoppedOut true, so PopIn must run before pausing works.
		transform.localPosition = outPos;
	}
	
	void Start () {
		GameObject so = (GameObject)GameObject.Instantiate(buttonPrefab,
		                                                   transform.position,
		                                                   transform.rotation * buttonPrefab.transform.rotation);	
		so.transform.SetParent(transform);
		Util.SetLayerRecursively(so, foregroundLayer);	
		
		cornerButton = so.GetComponent(typeof(Button)) as Button;
		cornerButton.OnSelectedFunction  = PausePressed;
        cornerButton.Label = "BACK_TO_MENU";

	}
	
	protected void Update () {
		if(!isPoppedOut)
		{
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
            {
                PausePressed();
            }
		}
	}
	
	public bool IsMouseDownCornerButton()
	{
		HitCollider cornerCollider = cornerButton.GetComponent<HitCollider>();
		return cornerCollider.IsMouseDownOnThis;
	}

	void PausePressed()
	{
		// Ignored while slid out or while a pause menu is shown, so repeated presses build one
		// menu.
		if(!isFullMenuOut && !isPoppedOut)
		{
			PopOut();
			PopInFullPauseMenu();
		}
	}
	
	public void PopIn()
	{
		if (isPoppedOut)
		{
			// Snapping to the start point first makes the one-second tween always cover the full
			// path.
			transform.localPosition = outPos;
			iTween.moveTo(gameObject, 1.0f, 0.0f, inPos);
			isPoppedOut = false;
		}
	}
	
	public void PopOut()
	{
		if(!isPoppedOut)
		{
			transform.localPosition = inPos;
			iTween.moveTo(gameObject, 1.0f, 0.0f, outPos);
			isPoppedOut = true;
		}
	}
	
	public void PopInFullPauseMenu()
	{
	    isFullMenuOut = true;
		CreateFullPauseMenu();
	}

	public void PopOutFullPauseMenu()
	{
		isFullMenuOut = false;
	}
	
	void CreateFullPauseMenu()
	{
		FourButtonMenuScreen fbmc = UIUtil.Instance.CreateFourButtonMenuScreen();

		// These setters localize the keys; the screen's Start, which writes them out, runs after
		// this method returns.
		fbmc.HeaderTextKey     = fullMenuHeaderText;
		fbmc.SubHeaderTextKey  = "PAUSE";
		
		fbmc.rightButton.textKey     = rightButtonData.textKey;
		fbmc.rightButton.callback    = rightButtonData.callback;
		
		fbmc.leftButton.textKey      = leftButtonData.textKey;
		fbmc.leftButton.callback     = leftButtonData.callback;
		
		fbmc.upperLeftButton.textKey = "OPTIONS_SELECT";
		// Options opens the volume menu, whose exit button runs this method again to rebuild the
		// pause menu.
		fbmc.upperLeftButton.callback= CreateVolumeControlMenu;
		
		fbmc.SpawnLeftButton(true);
		fbmc.SpawnRightButton(true);
		fbmc.SpawnUpperLeftButton(true);
		
		if(fullMenuKeyCodeCallback != null)
		{
			fbmc.AddHardwareCallback(fullMenuKeyCodeCallback, KeyCode.Menu, KeyCode.Escape);	
		}
	}

	void CreateVolumeControlMenu()
	{
		VolumeControlMenu vcmc = UIUtil.Instance.CreateVolumeControlMenu();
		vcmc.exitTextKey = "CONTINUE";
		vcmc.exitButtonCallback = this.CreateFullPauseMenu;
	}
}
