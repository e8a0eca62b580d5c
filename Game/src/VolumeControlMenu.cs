/*
 * Builds a volume screen on Start from a four-button menu supplied by UIUtil. Minus and plus
 * change VolumeController's level and refresh the percentage header. The exit button, and Menu or
 * Escape, save the volume, call exitButtonCallback and destroy this object. A credits button
 * appears only when both its text key and its callback are set, and a holiday-content toggle is
 * stored in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Volume Control Menu")]
public class VolumeControlMenu : MonoBehaviour
{
    public string exitTextKey;
    public VoidFunc exitButtonCallback;
    public string creditsTextKey;
    public VoidFunc creditsButtonCallback;
    public GameObject holidayTogglePrefab;

    private void Start()
    {
        FourButtonMenuScreen volumeControlMenu = UIUtil.Instance.CreateFourButtonMenuScreen();

        volumeControlMenu.HeaderTextKey = "VOLUME";
        // Example: a volume of 0.5 shows as "50%".
        SetSpriteText(volumeControlMenu.subHeaderSpriteText, (int)VolumeController.Instance.GetVolumeLevelAsInt() + "%");

        volumeControlMenu.rightButton.textKey = "PLUS_SIGN";
        volumeControlMenu.rightButton.callback = delegate() 
        {
            VolumeController.Instance.VolumeUp();
            SetSpriteText(volumeControlMenu.subHeaderSpriteText, (int)VolumeController.Instance.GetVolumeLevelAsInt() + "%");
        };

        volumeControlMenu.leftButton.textKey = "MINUS_SIGN";
        volumeControlMenu.leftButton.callback = delegate()
        {
            VolumeController.Instance.VolumeDown();
            SetSpriteText(volumeControlMenu.subHeaderSpriteText, (int)VolumeController.Instance.GetVolumeLevelAsInt() + "%");
        };

        volumeControlMenu.upperRightButton.textKey = exitTextKey;
        volumeControlMenu.upperRightButton.callback = delegate()
        {
			VolumeController.Instance.SavePlayerPref();
			// exitButtonCallback is invoked without a null check, so it must be assigned before
			// the player can exit.
			exitButtonCallback();
			
			Destroy(gameObject);
        };

		// The credits button is configured and spawned only when both creditsTextKey and
		// creditsButtonCallback are set, and the same test guards the spawn below.
		if (!string.IsNullOrEmpty(creditsTextKey) && creditsButtonCallback != null) {
			volumeControlMenu.upperLeftButton.textKey = creditsTextKey;
			volumeControlMenu.upperLeftButton.callback = creditsButtonCallback;
		}
		
        volumeControlMenu.SpawnLeftButton(false);
        volumeControlMenu.SpawnRightButton(false);
        volumeControlMenu.SpawnUpperRightButton(true);

		if (!string.IsNullOrEmpty(creditsTextKey) && creditsButtonCallback != null) {
        	volumeControlMenu.SpawnUpperLeftButton(true);
		}

        // The toggle is parented under the menu's toggleTransform and placed at its local origin.
        GameObject holidayTogglePrefabInstance = Instantiate(holidayTogglePrefab) as GameObject;
		holidayTogglePrefabInstance.transform.parent = volumeControlMenu.toggleTransform;
		holidayTogglePrefabInstance.transform.localPosition = Vector3.zero;
		ToggleButton toggle = holidayTogglePrefabInstance.transform.GetComponent<ToggleButton>();
		toggle.Label = "HOLIDAY_CONTENT";
		// A missing pref reads as 0, so holiday content starts deselected.
		toggle.selected = PlayerPrefs.GetInt("SHOW_HOLIDAY_CONTENT", 0) != 0;
		toggle.OnSelectedFunction = delegate() {
			// The toggle flips its own state and saves immediately, so the choice persists however
			// the menu is closed.
			toggle.selected = !toggle.selected;
			PlayerPrefs.SetInt("SHOW_HOLIDAY_CONTENT", toggle.selected ? 1 : 0);
			PlayerPrefs.Save();
		};

        // Menu and Escape run the same save, callback and destroy steps as the exit button.
        volumeControlMenu.AddHardwareCallback(delegate() 
        {
			VolumeController.Instance.SavePlayerPref();
			exitButtonCallback();
			Destroy(gameObject);
        }, new KeyCode[] { KeyCode.Menu, KeyCode.Escape });
    }

    private void SetSpriteText(Text spriteText, string text)
    {
        // Null or empty text leaves the previous label in place.
        if (text != null && text.Length > 0)
        {
            spriteText.text = text;
        }
    }
}
