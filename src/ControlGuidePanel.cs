using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Leads the controls guide through its stages: drag, single shoot, auto shoot. GuideController
/// calls ShowGotItButton when a stage is done; each Got It goes to the next stage, and the last one
/// saves the guide as shown and starts the focused level.
/// </summary>
public class ControlGuidePanel : MonoBehaviour {

    public GameObject gotItButton;
    public GameObject loadingObject;
    public Image progressImage;

    private enum Stage {
        Drag, SingleShoot, AutoShoot, Finished
    }

    private GuideController guideController;
    private Stage stage;

    void Awake() {
        guideController = GetComponent<GuideController>();
        gotItButton.GetComponent<Button>().onClick.AddListener(() => OnGotItButtonClicked());
    }

    void Start() {
        gotItButton.SetActive(false);
        stage = Stage.Drag;
        guideController.SetDragGuide();
    }

    /// <summary>
    /// GuideController may call this on every frame once a stage is done.
    /// </summary>
    public void ShowGotItButton() {
        if (stage != Stage.Finished) {
            gotItButton.SetActive(true);
        }
    }

    private void OnGotItButtonClicked() {
        // Only a shown button counts, so a second click on the same stage is ignored.
        if (!gotItButton.activeSelf || stage == Stage.Finished) {
            return;
        }
        gotItButton.SetActive(false);

        switch (stage) {
            case Stage.Drag:
                stage = Stage.SingleShoot;
                guideController.SetSingleShootGuide();
                break;
            case Stage.SingleShoot:
                stage = Stage.AutoShoot;
                guideController.SetAutoShootGuide();
                break;
            case Stage.AutoShoot:
                stage = Stage.Finished;
                guideController.SetEtcGuide();
                PrefUtil.GetInstance().SetGameControlGuideShown();
                PrefUtil.GetInstance().Save();
                // The delay lets the click sound finish before the scene changes.
                Invoke("StartBattleLevel", ClickSound.CLIP_LENGTH);
                break;
        }
    }

    private void StartBattleLevel() {
        LevelUtil.instance.CheckAndStartBattleLevel(loadingObject, progressImage);
    }
}
