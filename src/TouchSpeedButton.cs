/*
 * Opens the touch settings menu when this object's Button is clicked. The listener is added in
 * Start, and the Button is fetched again on each property access.
 */
using UnityEngine;
using UnityEngine.UI;

public class TouchSpeedButton : MonoBehaviour {

	public TouchSettingMenu touchSettingMenu;

    private Button button {
        get { return GetComponent<Button>(); }
    }

    void Start () {
		button.onClick.AddListener(() => ShowSettingMenu());
	}
    	
	private void ShowSettingMenu() {
        touchSettingMenu.Show();
	}

}
