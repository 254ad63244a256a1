/*
 * Links the start/end panel's buttons and animations to GameController. The start button waits
 * ClickSound.CLIP_LENGTH seconds, then hides the previous-level button and triggers the slide-out.
 * When OnPanelSlideOut is called, the start elements are hidden and the game starts.
 * ShowPanelForGameEnd stores the end cause, activates the panel and slides it in. OnPanelSlideIn
 * then shows the end display with that cause after 0.3 s. The other buttons forward directly to
 * GameController.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartEndPanel : MonoBehaviour {

    private Animator animator;
    private GameStartDisplayController gameStartDisplayController;

    public GameEndDisplayController gameEndDisplayController;

    public Button previousLevelButton;

    public GameObject loadingObject;

    private GameController gameManager;
    private GameController.EndCause gameEndCause;

    private void Awake() {
        animator = GetComponent<Animator>();
        gameManager = FindObjectOfType<GameController>();
        gameStartDisplayController = GetComponent<GameStartDisplayController>();
    }

    public void ShowGameStartDisplay(string levelTitle, int enemySoldierCount, float battleTimeInSeconds) {
        gameStartDisplayController.ShowGameStartDisplay(levelTitle, enemySoldierCount, battleTimeInSeconds);
    }

    public void ShowPlayerRevivalDisplay() {
        gameStartDisplayController.ShowPlayerReviveDisplay();
    }

    public void OnStartButtonClicked() {
        // Each click schedules its own SlideOutPanel, so repeated clicks within the delay set the
        // trigger again.
        Invoke("SlideOutPanel", ClickSound.CLIP_LENGTH);
    }

    public void OnRetryButtonClicked() {
        gameManager.OnRestartGameClicked();
    }


    public void OnMenuButtonClicked() {
        gameManager.OnMenuButtonClicked();
    }

    public void OnReviveButtonClicked() {
		gameManager.OnRevivePlayerClicked();
    }

    public void OnNextButtonClicked() {
        gameManager.OnNextButtonClicked();
    }

    public void SlideOutPanel() {
        previousLevelButton.gameObject.SetActive(false);
        animator.SetTrigger("SlideOutPanel");
    }

    public void OnPanelSlideOut() {
        HideStartElementAndStartGame();
    }

    private void HideStartElementAndStartGame() {
        gameStartDisplayController.HideElementForStart();
        gameManager.StartGame();
    }

    public void ShowPanelForGameEnd(GameController.EndCause endCause) {
        // The cause is stored because ShowGameEnd runs later through Invoke, which passes no
        // arguments.
        gameEndCause = endCause;
        gameObject.SetActive(true);
        animator.SetTrigger("SlideInPanel");
    }

    public void HidePanelForGameEnd() {
        gameObject.SetActive(false);
        gameEndDisplayController.HideGameEndDisplay();
    }

    public void OnPanelSlideIn() {
        Invoke("ShowGameEnd", 0.3f);
    }

    private void ShowGameEnd() {
        gameEndDisplayController.ShowGameEndDisplay(gameEndCause);
    }

    public GameObject GetLoadingObject() {
        return loadingObject;
    }
}
