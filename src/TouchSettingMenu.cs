using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets the player choose the drag speed 1 to 5; optionButtons[i] stands for speed i + 1. The
/// choice is saved and read by TouchController at the next battle.
/// </summary>
public class TouchSettingMenu : MonoBehaviour {

    public SettingOptionButton[] optionButtons;

    void Awake() {
        for (int i = 0; i < optionButtons.Length; i++) {
            int speedFactor = i + 1;
            Button button = optionButtons[i].GetComponent<Button>();
            button.onClick.AddListener(() => OnOptionSelected(speedFactor));
        }
    }

    /// <summary>
    /// Opens the menu with the saved speed marked.
    /// </summary>
    public void Show() {
        CancelInvoke();
        gameObject.SetActive(true);
        MarkSelected(PrefUtil.GetInstance().GetUserDraggingSpeedFactor());
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Saves and marks the choice, then closes after the click sound, as MessagePanel does.
    /// </summary>
    private void OnOptionSelected(int speedFactor) {
        PrefUtil.GetInstance().SetUserDraggingSpeedFactor(speedFactor);
        PrefUtil.GetInstance().Save();
        MarkSelected(speedFactor);
        Invoke("Hide", ClickSound.CLIP_LENGTH);
    }

    private void MarkSelected(int speedFactor) {
        for (int i = 0; i < optionButtons.Length; i++) {
            optionButtons[i].SetSelected(i + 1 == speedFactor);
        }
    }
}
