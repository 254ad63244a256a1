using UnityEngine;

/// <summary>
/// One per scene. The back key goes to the scene's BackButtonHandleBehavior first; when it is not
/// handled there, a dialog asks whether to quit.
/// </summary>
public class BackButtonInterceptor : MonoBehaviour {

    public BackButtonHandleBehavior handler;
    public MessagePanel messagePanel;

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            OnBackButtonPressed();
        }
    }

    private void OnBackButtonPressed() {
        BackButtonHandleBehavior backButtonHandler = GetHandler();
        if (backButtonHandler != null && backButtonHandler.HandleBackButton()) {
            return;
        }
        ShowQuitMenu();
    }

    /// <summary>
    /// Quit closes the application; cancel tells the handler, which resumes what it stopped.
    /// </summary>
    public void ShowQuitMenu() {
        MessagePanel panel = GetMessagePanel();
        if (panel == null) {
            return;
        }
        string message = GetText("quit_message", "Do you want to quit the game?");
        string quit = GetText("quit", "Quit");
        string cancel = GetText("cancel", "Cancel");
        panel.GetBuilder()
            .SetPositiveButton(quit, QuitApplication)
            .SetNegativeButton(cancel, CancelQuit)
            .SetMessage(message)
            .Show();
    }

    private void QuitApplication() {
        Application.Quit();
    }

    private void CancelQuit() {
        BackButtonHandleBehavior backButtonHandler = GetHandler();
        if (backButtonHandler != null) {
            backButtonHandler.OnBackButtonCancelled();
        }
    }

    private BackButtonHandleBehavior GetHandler() {
        if (handler == null) {
            handler = FindObjectOfType<BackButtonHandleBehavior>();
        }
        return handler;
    }

    /// <summary>
    /// A hidden panel is not found by FindObjectOfType, so a battle scene's panel comes from its
    /// CanvasProvider.
    /// </summary>
    private MessagePanel GetMessagePanel() {
        if (messagePanel == null) {
            messagePanel = FindObjectOfType<MessagePanel>();
        }
        if (messagePanel == null) {
            CanvasProvider canvasProvider = FindObjectOfType<CanvasProvider>();
            if (canvasProvider != null) {
                messagePanel = canvasProvider.GetMessagePanel();
            }
        }
        return messagePanel;
    }

    private string GetText(string key, string defaultText) {
        if (LocalizationManager.instance == null) {
            return defaultText;
        }
        return LocalizationManager.instance.GetLocalizedText(key, defaultText);
    }
}
