using UnityEngine;

/// <summary>
/// One per scene. The back key goes to the scene's BackButtonHandleBehavior first; when it is not
/// handled there (or the scene has none), a dialog asks whether to quit.
/// </summary>
public class BackButtonInterceptor : MonoBehaviour {

    public BackButtonHandleBehavior handler;
    public MessagePanel messagePanel;

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (handler == null || !handler.HandleBackButton()) {
                ShowQuitMenu();
            }
        }
    }

    /// <summary>
    /// Quit closes the application; cancel tells the handler, which resumes what it stopped.
    /// </summary>
    public void ShowQuitMenu() {
        string message = LocalizationManager.instance.GetLocalizedText("quit_message", "Do you want to quit the game?");
        string quit = LocalizationManager.instance.GetLocalizedText("quit", "Quit");
        string cancel = LocalizationManager.instance.GetLocalizedText("cancel", "Cancel");
        messagePanel.GetBuilder()
            .SetPositiveButton(quit, QuitApplication)
            .SetNegativeButton(cancel, CancelQuit)
            .SetMessage(message)
            .Show();
    }

    private void QuitApplication() {
        Application.Quit();
    }

    private void CancelQuit() {
        if (handler != null) {
            handler.OnBackButtonCancelled();
        }
    }
}
